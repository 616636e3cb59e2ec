/*
 * Builds the combat setup of a scene's fighters. ArmFighter chooses constructs by the player flag
 * and the stage. Each construct factory composes its prefabs through ConstructPrefab, and the Slot
 * helpers wrap those prefabs in ConstructSlots and add the clips each one needs to the fighter's
 * Animation. A factory records its use clip in the shared useClips table while it builds, and
 * NewSlot reads that table afterwards, so a construct must be built before its slot is made;
 * passing the built prefab into Slot guarantees this. Clip events reach the combat controller or
 * the active constructs by name, through the model's ForwardMessage. CombatState reads the tagged
 * fighters' resulting state back as text.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

namespace Example
{
	/// <summary>
	/// The fighters' constructs: the construct prefabs (weapons, launchers and their projectiles,
	/// shields, freezing attachments and their debris), the slots that carry them, and the clips with
	/// the events the art fires (SpawnConstruct, SendToConstruct with SpawnProjectile, SetLethal, ...).
	/// </summary>
	public static partial class Scenes
	{
		/// <summary>
		/// Gives a fighter prefab its construct slots, shield and break-free constructs, the clips
		/// that drive them, its hit and fall clips and its damage sensitivity; the stage-3 boss gets
		/// its Rage and the stage its throwables.
		/// </summary>
		static void ArmFighter(GameObject fighter, int stage, bool player)
		{
			CharacterCombatController combat = fighter.AddComponent<CharacterCombatController>();
			// Bone searches every transform under the fighter and returns the first one whose name
			// matches exactly, or null when the rig has no such bone, which leaves that spawnpoint
			// unset.
			combat.leftSpawnpoint = Bone(fighter, "Bip01 L Hand");
			combat.rightSpawnpoint = Bone(fighter, "Bip01 R Hand");
			combat.headSpawnpoint = Bone(fighter, "Bip01 Head");

			// The clips live on the model; its events reach the combat controller through a forwarder.
			fighter.GetComponentInChildren<Animation>().gameObject.AddComponent<ForwardMessage>().forwardTo = fighter;
			if (player)
				combat.playConstructEmptySound = true;

			// The player branch wins whatever the stage. Only non-player fighters are chosen by
			// stage, and any stage other than 0 or 1, negative ones included, falls to the last
			// branch.
			if (player)
			{
				// The player: the whole arsenal.
				Slot(fighter, combat, PowerBlastConstruct("powerblast", 8f), GameButton.construct1, 20f, 6f);
				// The two trailing numbers are the slot's energy cost and recharge rate, passed on
				// to NewSlot. Slots are appended in call order, so this order is also the order in
				// which CombatState lists the energies.
				Slot(fighter, combat, GiantFistConstruct(), GameButton.construct2, 35f, 8f);
				Slot(fighter, combat, SwordConstruct("sword", 12f, false), GameButton.construct3, 15f, 10f);
				Slot(fighter, combat, CageConstruct(), GameButton.construct4, 40f, 5f);
				Slot(fighter, combat, ChainConstruct(), GameButton.construct5, 40f, 5f);
				Slot(fighter, combat, GatlingConstruct(), GameButton.construct6, 25f, 10f);
				Slot(fighter, combat, ChainsawConstruct(), GameButton.construct7, 20f, 10f);
				// The shield and break-free slots are only stored on these fields and never added
				// to constructSlots, so CombatState does not list their energy.
				combat.shieldConstruct = ShieldSlot(fighter, SphereShieldConstruct());
				// The break-free sword is a Sword with 35 damage whose use clip sends BreakFreeze
				// instead of the lethal window.
				combat.breakFreezeConstruct = BreakFreeSlot(fighter, SwordConstruct("breakfree", 35f, true));
			}
			else if (stage == 0)
			{
				// Kilowog: heavy launchers and the gatling gun.
				Slot(fighter, combat, PowerBlastConstruct("powerblast", 8f), GameButton.construct1, 20f, 6f);
				Slot(fighter, combat, GiantFistConstruct(), GameButton.construct2, 35f, 8f);
				Slot(fighter, combat, CageConstruct(), GameButton.construct3, 40f, 5f);
				Slot(fighter, combat, GatlingConstruct(), GameButton.construct4, 25f, 10f);
				combat.shieldConstruct = ShieldSlot(fighter, WarriorShieldConstruct());
				combat.breakFreezeConstruct = BreakFreeSlot(fighter, SwordConstruct("breakfree", 35f, true));
			}
			else if (stage == 1)
			{
				// Sinestro: guns, the crossbow and the staff.
				Slot(fighter, combat, AlienGunConstruct(), GameButton.construct1, 20f, 8f);
				// This crossbow and the alien gun above are the only prefab types Slot moves to
				// the left hand. Every other slot keeps NewSlot's right hand.
				Slot(fighter, combat, CrossbowConstruct(), GameButton.construct2, 25f, 8f);
				Slot(fighter, combat, StaffShootingConstruct(), GameButton.construct3, 20f, 8f);
				Slot(fighter, combat, StaffConstruct(), GameButton.construct4, 15f, 10f);
				Slot(fighter, combat, ChainConstruct(), GameButton.construct5, 40f, 5f);
				combat.shieldConstruct = ShieldSlot(fighter, SphereShieldConstruct());
				combat.breakFreezeConstruct = BreakFreeSlot(fighter, SwordConstruct("breakfree", 35f, true));
			}
			else
			{
				// Dr Hammond: throws what lies around, drops rocks from above, rages when hurt.
				Slot(fighter, combat, SummonAndThrowConstruct(), GameButton.construct1, 20f, 8f);
				Slot(fighter, combat, RockConstruct(), GameButton.construct2, 20f, 6f);
				combat.shieldConstruct = ShieldSlot(fighter, PlainShieldConstruct());
				combat.breakFreezeConstruct = BreakFreeSlot(fighter, HammondBreakFreezeConstruct());
				// Near the end he hurls only the heaviest things.
				fighter.AddComponent<Rage>().endStageObjectType = ThrownObject.ThrownObjectType.heavy;
				// CombatProps creates a new Throwables object on every call, so arming two
				// fighters through this branch would build two sets of throwables.
				CombatProps();
			}

			// Getting hit and falling over.
			if (combat.hitAnimations.Length == 0)
				combat.hitAnimations = new[] { "hit1", "hit2" };
			// Each hit clip lasts 0.4 s on layer 2, above the layer-1 construct clips. Clip leaves
			// a name alone if the fighter already has a clip of that name.
			foreach (string hit in combat.hitAnimations)
				Clip(fighter, hit, 0.4f, WrapMode.Once, 2);
			// The fall, stay-down and get-up names are whatever the combat controller already
			// holds. These clips sit on layer 3, and stay-down uses ClampForever, so it holds its
			// last frame until another clip replaces it.
			Clip(fighter, combat.fallOverAnimation, 0.6f, WrapMode.Once, 3);
			Clip(fighter, combat.stayDownAnimation, 1f, WrapMode.ClampForever, 3);
			Clip(fighter, combat.getUpAnimation, 0.7f, WrapMode.Once, 3);
			// Both the cage and the chain attachments list cage_stuck as their stuck animation, so
			// this one looping clip serves both.
			Clip(fighter, "cage_stuck", 1f, WrapMode.Loop, 2);
		}

		/// <summary>
		/// The throwables of the hangar (stage 3): an object spawner under the roof and a few loose
		/// objects tagged Throwable, for SummonAndThrow.
		/// </summary>
		static void CombatProps()
		{
			GameObject props = new GameObject("Throwables");
			GameObject spawner = Child(props, "Debris Spawner");
			spawner.tag = "ObjectSpawner";
			spawner.transform.position = new Vector3(0f, 6f, 2f);
			ObjectSpawner os = spawner.AddComponent<ObjectSpawner>();
			// Of these, only the gas bottle passes true, which makes ComposeThrown give it a
			// ThrownGasBottle with its own explosion burst.
			os.objectsToSpawn = new[]
			{
				ThrownPrefab("Crate", ThrownObject.ThrownObjectType.light, 6f, false),
				ThrownPrefab("Barrel", ThrownObject.ThrownObjectType.medium, 10f, false),
				ThrownPrefab("Engine Block", ThrownObject.ThrownObjectType.heavy, 15f, false),
				ThrownPrefab("Gas Bottle", ThrownObject.ThrownObjectType.medium, 10f, true),
			};
			os.spawnEffect = Burst("Debris Dust", new Color(0.6f, 0.6f, 0.6f, 1f));

			// spots and types are parallel arrays paired by index. For example, i = 2 places a
			// heavy object at (-4, 0.4, -3). The loop bound comes from spots, so types must be at
			// least as long.
			Vector3[] spots = { new Vector3(-6f, 0.4f, 3f), new Vector3(6f, 0.4f, 3f), new Vector3(-4f, 0.4f, -3f), new Vector3(4f, 0.4f, -3f) };
			ThrownObject.ThrownObjectType[] types = { ThrownObject.ThrownObjectType.light, ThrownObject.ThrownObjectType.medium, ThrownObject.ThrownObjectType.heavy, ThrownObject.ThrownObjectType.light };
			for (int i = 0; i < spots.Length; i++)
			{
				GameObject loose = Child(props, "Throwable " + i);
				loose.tag = "Throwable";
				loose.transform.position = spots[i];
				// Every loose object deals 8 damage whatever its type. Only toppleHits follows the
				// type: 3 for heavy, 1 otherwise.
				ComposeThrown(loose, types[i], 8f, false);
			}
		}

		/// <summary>
		/// The fighters' combat state, one line each: health, frozen, attacking, the active
		/// construct and every slot's energy.
		/// </summary>
		public static string CombatState()
		{
			StringBuilder sb = new StringBuilder();
			// FindWithTag returns a single active object per tag, so only one Player and one
			// Opponent are reported, and a missing one prints "none".
			foreach (string tag in new[] { "Player", "Opponent" })
			{
				GameObject go = GameObject.FindWithTag(tag);
				if (go == null)
				{
					sb.AppendLine(tag + ": none");
					continue;
				}
				CharacterStats stats = go.GetComponent<CharacterStats>();
				CharacterCombatController combat = go.GetComponent<CharacterCombatController>();
				// The "0.#" format keeps at most one decimal: 87.46 prints as 87.5 and 100 as 100.
				// A fighter without CharacterStats prints "?".
				sb.Append(tag + " " + go.name + ": health " + (stats != null ? stats.health.ToString("0.#") : "?"));
				if (combat != null)
				{
					// The flags add nothing when false, so a line such as "health 40 active none
					// energy" means neither frozen nor attacking.
					sb.Append(combat.isFrozen ? " frozen" : "");
					sb.Append(combat.attacking ? " attacking" : "");
					sb.Append(" active " + (combat.activeConstructSlot != null ? combat.activeConstructSlot.name : "none"));
					sb.Append(" energy");
					// Each slot prints as its construct id, for example "giantfist=35", because
					// NewSlot names the slot after prefab.constructID.
					foreach (ConstructSlot s in combat.constructSlots)
						sb.Append(" " + s.name + "=" + s.energy.ToString("0.#"));
				}
				sb.AppendLine();
			}
			if (Scoring.instance != null)
				sb.AppendLine("score " + Scoring.instance.score);
			// TrimEnd drops the newline left by the last AppendLine.
			return sb.ToString().TrimEnd();
		}

		// ---------------------------------------------------------------- slots and clips

		static ConstructSlot Slot(GameObject fighter, CharacterCombatController combat, Construct prefab, GameButton button, float cost, float recharge)
		{
			ConstructSlot slot = NewSlot(fighter, prefab, cost, recharge);
			slot.button = button;
			// The guns sit in the left hand, which they follow.
			if (prefab is AlienGun || prefab is Crossbow)
				slot.spawnLocation = ConstructSlot.SpawnLocation.leftHand;
			combat.constructSlots.Add(slot);
			return slot;
		}

		static ConstructSlot ShieldSlot(GameObject fighter, Construct prefab)
		{
			// A shield costs 5 energy and recharges at 5, is bound to block, and, unlike Slot, is
			// not added to constructSlots; the caller stores the returned slot.
			ConstructSlot slot = NewSlot(fighter, prefab, 5f, 5f);
			slot.button = GameButton.block;
			// This overrides NewSlot's default of the right hand.
			slot.spawnLocation = ConstructSlot.SpawnLocation.unspecified;
			return slot;
		}

		static ConstructSlot BreakFreeSlot(GameObject fighter, Construct prefab)
		{
			// Sawing selects and uses at once, so the break-free construct spawns without a selection clip.
			prefab.selectionAnimations = new string[0];
			// Clearing the selection names above has to come before NewSlot, which adds one clip
			// per selection name. Otherwise the id_select name given by ConstructPrefab would get
			// a SpawnConstruct clip. The slot costs 0 and has consumesEnergy cleared.
			ConstructSlot slot = NewSlot(fighter, prefab, 0f, 10f);
			slot.consumesEnergy = false;
			slot.button = GameButton.useConstruct;
			return slot;
		}

		/// <summary>A slot for the construct, and its clips on the fighter.</summary>
		static ConstructSlot NewSlot(GameObject fighter, Construct prefab, float cost, float recharge)
		{
			ConstructSlot slot = new ConstructSlot();
			slot.name = prefab.constructID;
			slot.prefab = prefab;
			slot.cost = cost;
			slot.rechargeRate = recharge;
			// Right hand is the default. Slot changes it for the guns, and ShieldSlot sets it to
			// unspecified.
			slot.spawnLocation = ConstructSlot.SpawnLocation.rightHand;
			// Each selection clip is 0.25 s long and fires SpawnConstruct at 0.05 s, through the
			// forwarder.
			foreach (string s in prefab.selectionAnimations)
				Clip(fighter, s, 0.25f, WrapMode.Once, 1, Event("SpawnConstruct", 0.05f));
			// The whole table is scanned, but only names in the prefab's usageAnimations are
			// added. UseClip sets that array to a single name, so each construct normally gets
			// exactly its own use clip.
			foreach (KeyValuePair<string, ClipSpec> use in useClips)
				if (Array.IndexOf(prefab.usageAnimations, use.Key) >= 0)
					Clip(fighter, use.Key, use.Value.length, use.Value.wrap, 1, use.Value.events);
			return slot;
		}

		class ClipSpec
		{
			public float length;
			public WrapMode wrap;
			public AnimationEvent[] events;
		}

		/// <summary>The use clips of the constructs built so far, by name.</summary>
		static readonly Dictionary<string, ClipSpec> useClips = new Dictionary<string, ClipSpec>();

		static void UseClip(Construct c, string name, float length, WrapMode wrap, params AnimationEvent[] events)
		{
			// This replaces any usageAnimations the construct had. A later UseClip or shield
			// registration with the same name also replaces the stored spec; the clips already
			// added to a fighter keep the first spec they were given.
			c.usageAnimations = new[] { name };
			useClips[name] = new ClipSpec { length = length, wrap = wrap, events = events };
		}

		/// <summary>An event calling the combat controller's method, through the model's forwarder.</summary>
		static AnimationEvent Event(string function, float time)
		{
			// The event always calls Forward, and the target method name travels as the string
			// parameter, which the ForwardMessage on the model passes to the fighter it was given
			// in ArmFighter.
			return new AnimationEvent { functionName = "Forward", time = time, stringParameter = function };
		}

		/// <summary>An event that sends the message to the fighter's active constructs.</summary>
		static AnimationEvent ToConstruct(string message, float time)
		{
			return new AnimationEvent { functionName = "ForwardToConstruct", time = time, stringParameter = message };
		}

		/// <summary>Adds the clip to the fighter's Animation and names it in its animation sets.</summary>
		static void Clip(GameObject fighter, string name, float length, WrapMode wrap, int layer, params AnimationEvent[] events)
		{
			Animation anim = fighter.GetComponentInChildren<Animation>();
			// An existing clip of this name is kept as it is. A second call with a different
			// length, wrap, layer or events therefore changes nothing on this fighter, and the
			// first spec wins.
			if (anim[name] == null)
			{
				AnimationClip clip = new AnimationClip(name, length);
				clip.wrapMode = wrap;
				foreach (AnimationEvent e in events)
					clip.AddEvent(e);
				anim.AddClip(clip, name);
				anim[name].layer = layer;
			}
			CharacterAnimationSets sets = fighter.GetComponentInChildren<CharacterAnimationSets>();
			// Once a name has an entry, the method returns here, so repeated calls never duplicate
			// an animation-set entry.
			foreach (CharacterAnimationSets.AnimationEntry e in sets.animations)
				if (e.animationName == name)
					return;
			CharacterAnimationSets.AnimationEntry entry = new CharacterAnimationSets.AnimationEntry();
			entry.animationName = name;
			entry.animationsPerMode = new[] { new CharacterAnimationSets.AnimationForMode { mode = CharacterAnimationSets.AnimationMode.any, name = name } };
			// The animations array is copied into a list and rebuilt with the new entry at its
			// end.
			List<CharacterAnimationSets.AnimationEntry> all = new List<CharacterAnimationSets.AnimationEntry>(sets.animations);
			all.Add(entry);
			sets.animations = all.ToArray();
		}

		/// <summary>Pieces that scatter at their start, go inert after a second and then fade.</summary>
		static BreakStuff Debris(GameObject go)
		{
			// power is not set here. The cage debris sets it to 150, and the chain debris keeps
			// the component's default.
			BreakStuff b = go.AddComponent<BreakStuff>();
			b.inertAfterSeconds = 1f;
			b.fadeAfterSeconds = 1f;
			b.fadeTime = 0.5f;
			return b;
		}

		/// <summary>The fighter's bone of that name.</summary>
		static Transform Bone(GameObject fighter, string name)
		{
			foreach (Transform t in fighter.GetComponentsInChildren<Transform>())
				if (t.name == name)
					return t;
			return null;
		}

		// ---------------------------------------------------------------- construct prefabs

		/// <summary>A construct prefab tagged Construct, with a glowing mesh that fades in.</summary>
		static T ConstructPrefab<T>(string name, string id, Action<GameObject, T> compose) where T : Construct
		{
			// construct is assigned only inside the callback, so the value returned below is null
			// unless Host.Prefab runs the callback before it returns.
			T construct = null;
			Host.Prefab(name, go =>
			{
				go.tag = "Construct";
				construct = go.AddComponent<T>();
				construct.constructID = id;
				construct.hitEffect = Burst(name + " Hit", Color.green);
				construct.blockEffect = Burst(name + " Block", Color.white);
				Mesh(go, "Glow", Vector3.zero, Color.green);
				// compose runs after the shared setup, so it can override anything set above.
				// Shields, for example, retag themselves as Shield, and a compose that fills
				// selectionAnimations keeps its own names.
				compose(go, construct);
				// Only wielded constructs get a default selection clip named after the id, for
				// example "cage_select". Projectiles, shields and attachments get none.
				if (construct.selectionAnimations.Length == 0 && !(construct is ConstructProjectile) && !(construct is ConstructShield) && !(construct is ConstructAttachment))
					construct.selectionAnimations = new[] { id + "_select" };
			});
			return construct;
		}

		static Construct PowerBlastConstruct(string id, float damage)
		{
			// The projectile is built first because the launcher built below refers to it. It
			// takes the same damage and an id of id + "_projectile".
			PowerBlastProjectile projectile = ConstructPrefab<PowerBlastProjectile>("Power Blast Projectile", id + "_projectile", (go, p) =>
			{
				p.damage = damage;
				p.damageType = DamageType.projectile;
				p.toppleHits = 1;
				p.speed = 12f;
				Trigger(go, 0.3f);
			});
			return ConstructPrefab<PowerBlast>("Power Blast", id, (go, c) =>
			{
				c.damage = damage;
				c.damageType = DamageType.projectile;
				c.preferredRange = 6f;
				c.projectilePrefab = projectile;
				c.projectileRange = 30f;
				// The 0.7 s use clip tells the active construct to SpawnProjectile at 0.25 s.
				UseClip(c, id + "_use", 0.7f, WrapMode.Once, ToConstruct("SpawnProjectile", 0.25f));
			});
		}

		static Construct GiantFistConstruct()
		{
			GiantFistProjectile fist = ConstructPrefab<GiantFistProjectile>("Giant Fist Projectile", "giantfist_projectile", (go, p) =>
			{
				p.damage = 15f;
				p.damageType = DamageType.blunt;
				// Three topple hits, against one for the power blast.
				p.toppleHits = 3;
				p.speed = 10f;
				p.range = 30f;
				Trigger(go, 0.5f);
			});
			return ConstructPrefab<GiantFist>("Giant Fist", "giantfist", (go, c) =>
			{
				c.damage = 15f;
				c.preferredRange = 5f;
				c.projectilePrefab = fist;
				UseClip(c, "giantfist_use", 0.9f, WrapMode.Once, ToConstruct("SpawnProjectile", 0.3f));
			});
		}

		/// <summary>A sword; as a break-free construct it hacks at the freezers instead.</summary>
		static Construct SwordConstruct(string id, float damage, bool breakFree)
		{
			return ConstructPrefab<Sword>(breakFree ? "Break Free Sword" : "Sword", id, (go, c) =>
			{
				c.damage = damage;
				c.damageType = DamageType.sword;
				c.toppleHits = 1;
				c.preferredRange = 1.5f;
				c.scareRange = 2.5f;
				// The box is centred 0.8 ahead with a depth of 1.6, so it spans z from 0 to 1.6 in
				// front of the blade's origin.
				BoxTrigger(go, new Vector3(0f, 0f, 0.8f), new Vector3(0.3f, 0.3f, 1.6f));
				if (breakFree)
					UseClip(c, id + "_use", 0.6f, WrapMode.Once, ToConstruct("BreakFreeze", 0.2f));
				else
					UseClip(c, id + "_use", 0.7f, WrapMode.Once, ToConstruct("SetLethal", 0.2f), ToConstruct("SetNonLethal", 0.45f));
			});
		}

		static Construct StaffConstruct()
		{
			return ConstructPrefab<Staff>("Staff", "staff", (go, c) =>
			{
				c.damage = 10f;
				c.damageType = DamageType.blunt;
				c.toppleHits = 1;
				c.preferredRange = 1.8f;
				c.scareRange = 2.5f;
				// The staff lies from the left hand to the right; its sweep reaches along its -x, ahead of the fighter.
				BoxTrigger(go, new Vector3(-0.7f, 0f, 0.5f), new Vector3(1.4f, 0.3f, 1.4f));
				// Lethal from 0.2 s to 0.5 s of the 0.8 s clip. The box above spans x from -1.4 to
				// 0.
				UseClip(c, "staff_use", 0.8f, WrapMode.Once, ToConstruct("SetLethal", 0.2f), ToConstruct("SetNonLethal", 0.5f));
			});
		}

		static Construct StaffShootingConstruct()
		{
			// The bolt reuses the PowerBlastProjectile type with its own damage and speed.
			PowerBlastProjectile bolt = ConstructPrefab<PowerBlastProjectile>("Staff Bolt", "staffbolt", (go, p) =>
			{
				p.damage = 7f;
				p.damageType = DamageType.projectile;
				p.speed = 14f;
				Trigger(go, 0.25f);
			});
			return ConstructPrefab<StaffShooting>("Shooting Staff", "staffshooting", (go, c) =>
			{
				c.damage = 7f;
				c.damageType = DamageType.projectile;
				c.preferredRange = 8f;
				c.projectilePrefab = bolt;
				// Projectiles leave from the staff's own transform.
				c.projectileSpawn = go.transform;
				BoxTrigger(go, new Vector3(0f, 0f, 0.5f), new Vector3(0.3f, 0.3f, 1.4f));
				UseClip(c, "staffshooting_use", 0.8f, WrapMode.Once, ToConstruct("SpawnProjectile", 0.3f));
			});
		}

		static Construct ChainsawConstruct()
		{
			return ConstructPrefab<Chainsaw>("Chainsaw", "chainsaw", (go, c) =>
			{
				c.damage = 5f;
				c.damageType = DamageType.sword;
				// The chainsaw repeats until the input is released, unlike the one-shot swings.
				c.interactionType = Construct.InteractionType.repeatUntilRelease;
				c.preferredRange = 1.2f;
				// Held from the right hand to the left; the blade reaches along its x, ahead of the fighter.
				BoxTrigger(go, new Vector3(0.6f, 0f, 0.5f), new Vector3(1.2f, 0.3f, 0.3f));
				GameObject sparks = Child(go, "Sparks");
				sparks.AddComponent<ParticleEmitter>().emit = false;
				sparks.AddComponent<ParticleRenderer>();
				c.sparks = sparks;
				Child(go, "Blade").AddComponent<ConstructTrigger>();
				// Lethal from 0.3 s to 0.9 s of a 1 s clip, with the blade box spanning x from 0
				// to 1.2.
				UseClip(c, "chainsaw_use", 1f, WrapMode.Once, ToConstruct("SetLethal", 0.3f), ToConstruct("SetNonLethal", 0.9f));
			});
		}

		static Construct HammondBreakFreezeConstruct()
		{
			return ConstructPrefab<HammondBreakFreeze>("Hammond Break Free", "hammond_breakfree", (go, c) =>
			{
				// The same 35 damage as the break-free sword, with BreakFreeze sent at 0.25 s of
				// its 0.6 s clip.
				c.damage = 35f;
				UseClip(c, "hammond_breakfree_use", 0.6f, WrapMode.Once, ToConstruct("BreakFreeze", 0.25f));
			});
		}

		static Construct AlienGunConstruct()
		{
			GameObject beam = Host.Prefab("Alien Beam", go =>
			{
				go.AddComponent<LineRenderer>().sharedMaterial = Mat("Beam", Color.yellow);
				ParticleBeam b = go.AddComponent<ParticleBeam>();
				b.beforeFadeoutTime = 0.1f;
				b.fadeoutTime = 0.3f;
			});
			GameObject distortion = Host.Prefab("Alien Distortion", go => go.AddComponent<AlienGunDistortion>().life = 0.3f);
			return ConstructPrefab<AlienGun>("Alien Gun", "aliengun", (go, c) =>
			{
				c.damage = 9f;
				c.damageType = DamageType.bullet;
				c.preferredRange = 8f;
				c.rayCastLayerMask = Physics.DefaultRaycastLayers;
				c.shootSounds = new[] { "construct_aliengun_shoot" };
				c.beam = beam;
				c.shotDistortionEffect = distortion;
				c.muzzle = Child(go, "Muzzle").transform;
				// The muzzle and its flash mesh both sit 0.5 ahead of the gun's origin.
				c.muzzle.localPosition = new Vector3(0f, 0f, 0.5f);
				GameObject flash = Mesh(go, "Muzzle Flash", new Vector3(0f, 0f, 0.5f), Color.yellow);
				Child(flash, "Flash Light").AddComponent<Light>();
				c.muzzleFlash = flash;
				c.constructionEffect = Emitter(go, "Construction");
				UseClip(c, "aliengun_use", 0.6f, WrapMode.Once, ToConstruct("SpawnProjectile", 0.2f));
			});
		}

		static Construct CrossbowConstruct()
		{
			CrossbowArrow bolt = ConstructPrefab<CrossbowArrow>("Crossbow Bolt", "crossbow_bolt", (go, p) =>
			{
				p.damage = 5f;
				p.damageType = DamageType.projectile;
				p.speed = 15f;
				p.range = 30f;
				Trigger(go, 0.2f);
			});
			return ConstructPrefab<Crossbow>("Crossbow", "crossbow", (go, c) =>
			{
				c.damage = 5f;
				c.damageType = DamageType.projectile;
				c.preferredRange = 8f;
				// The crossbow takes the bolt as a GameObject, not as the CrossbowArrow component.
				c.boltPrefab = bolt.gameObject;
				c.rayCastLayerMask = Physics.DefaultRaycastLayers;
				c.muzzle = Child(go, "Muzzle").transform;
				c.muzzle.localPosition = new Vector3(0f, 0f, 0.6f);
				c.muzzleFlash = Mesh(go, "Muzzle Flash", new Vector3(0f, 0f, 0.6f), Color.yellow);
				c.constructionEffect = Emitter(go, "Construction");
				// Both events fire at 0.25 s, so the shot and its sound go together.
				UseClip(c, "crossbow_use", 0.7f, WrapMode.Once, ToConstruct("SpawnProjectile", 0.25f), ToConstruct("ShootSound", 0.25f));
			});
		}

		static Construct GatlingConstruct()
		{
			GameObject trail = Host.Prefab("Gatling Trail", go =>
			{
				go.AddComponent<LineRenderer>().sharedMaterial = Mat("Trail", Color.yellow);
				go.AddComponent<MachineGunTrail>();
			});
			return ConstructPrefab<GatlingGun>("Gatling Gun", "gatling", (go, c) =>
			{
				c.damage = 2f;
				c.damageType = DamageType.bullet;
				// requiresHold keeps the gun in use only while the input stays held.
				c.interactionType = Construct.InteractionType.requiresHold;
				c.preferredRange = 10f;
				c.rateOfFire = 10f;
				c.barrelSpinupTime = 0.3f;
				c.rayCastLayerMask = Physics.DefaultRaycastLayers;
				c.shotQuad = trail;
				c.fireSoundID = "construct_gatling_fire";
				c.spinSoundID = "construct_gatling_spin";
				// The gun points from the right hand to the left; the barrel fires along -up, which
				// this turn lays along the gun's right, the fighter's forward.
				GameObject barrel = Child(go, "Barrel");
				barrel.transform.localPosition = new Vector3(0f, 0f, 0.5f);
				barrel.transform.localRotation = Quaternion.Euler(0f, 0f, 90f);
				c.barrel = barrel.transform;
				// The flash sits 0.8 along the barrel's local -y, the firing direction described
				// above, so it appears at the barrel's end.
				GameObject flash = Mesh(barrel, "Muzzle Flash", new Vector3(0f, -0.8f, 0f), Color.yellow);
				c.muzzleFlash = flash.transform;
				c.muzzleFlashLight = Child(flash, "Flash Light").AddComponent<Light>();
				GameObject shells = Child(go, "Shell Port");
				c.shellPort = shells.AddComponent<ParticleEmitter>();
				c.shellPort.emit = false;
				c.shellPort.minEnergy = c.shellPort.maxEnergy = 0.5f;
				shells.AddComponent<ParticleAnimator>();
				// A looping clip with no events.
				UseClip(c, "gatling_use", 1f, WrapMode.Loop);
			});
		}

		static Construct CageConstruct()
		{
			// The build order runs debris, then attachment, then projectile, then launcher,
			// because each one refers to the one built before it.
			GameObject debris = Host.Prefab("Cage Debris", go =>
			{
				Debris(go).power = 150f;
				for (int i = 0; i < 4; i++)
				{
					// The bars stand at the four corners of a unit square: i = 0 at (-0.5, 1,
					// -0.5), i = 1 at (0.5, 1, -0.5), i = 2 at (-0.5, 1, 0.5), and i = 3 at (0.5,
					// 1, 0.5).
					GameObject bar = Mesh(go, "Bar " + i, new Vector3(i % 2 == 0 ? -0.5f : 0.5f, 1f, i < 2 ? -0.5f : 0.5f), Color.green);
					bar.AddComponent<Rigidbody>();
					bar.AddComponent<BoxCollider>().size = new Vector3(0.1f, 2f, 0.1f);
				}
			});
			CageAttachment cage = ConstructPrefab<CageAttachment>("Cage Attachment", "cage_attachment", (go, a) =>
			{
				a.duration = 10f;
				a.damageType = DamageType.hold;
				a.preventMoves = new[] { MoveType.move, MoveType.jump, MoveType.crouch, MoveType.sideStep, MoveType.rotate };
				a.stuckAnimations = new[] { "cage_stuck" };
				// The cage can be destroyed: 30 health, and then it is replaced by the debris
				// prefab.
				DestructableObject d = go.AddComponent<DestructableObject>();
				d.health = 30f;
				d.destroyedPrefab = debris;
			});
			CageProjectile projectile = ConstructPrefab<CageProjectile>("Cage Projectile", "cage_projectile", (go, p) =>
			{
				p.damage = 3f;
				p.damageType = DamageType.hold;
				p.speed = 10f;
				// The projectile carries the attachment that is put on what it hits.
				p.attachedObjectPrefab = cage.gameObject;
				Trigger(go, 0.4f);
			});
			return ConstructPrefab<Cage>("Cage", "cage", (go, c) =>
			{
				c.damage = 3f;
				c.damageType = DamageType.hold;
				c.preferredRange = 6f;
				c.projectilePrefab = projectile;
				UseClip(c, "cage_use", 0.8f, WrapMode.Once, ToConstruct("SpawnProjectile", 0.3f));
			});
		}

		static Construct ChainConstruct()
		{
			GameObject debris = Host.Prefab("Chain Debris", go =>
			{
				Debris(go);
				Mesh(go, "Links", Vector3.zero, Color.green).AddComponent<Rigidbody>();
			});
			ChainAttachment chain = ConstructPrefab<ChainAttachment>("Chain Attachment", "chain_attachment", (go, a) =>
			{
				a.duration = 8f;
				a.damageType = DamageType.hold;
				a.rayCastLayers = Physics.DefaultRaycastLayers;
				a.stuckAnimations = new[] { "cage_stuck" };
				GameObject anchor = Child(go, "Ball Anchor");
				a.ballAnchor = anchor.transform;
				a.ballHinge = anchor.AddComponent<HingeJoint>();
				a.ballMesh = Mesh(anchor, "Ball", Vector3.zero, Color.green).transform;
				DestructableObject d = go.AddComponent<DestructableObject>();
				d.health = 30f;
				d.destroyedPrefab = debris;
			});
			ChainProjectile projectile = ConstructPrefab<ChainProjectile>("Chain Projectile", "chain_projectile", (go, p) =>
			{
				p.damage = 4f;
				p.damageType = DamageType.hold;
				p.speed = 14f;
				p.attachedObjectPrefab = chain.gameObject;
				p.attachedObjectPrefabFlying = ChainWrapPrefab();
				Trigger(go, 0.3f);
				// Its body, kinematic until Release launches it.
				Rigidbody rb = go.AddComponent<Rigidbody>();
				rb.isKinematic = true;
				rb.useGravity = false;
			});
			return ConstructPrefab<Chain>("Chain", "chain", (go, c) =>
			{
				c.damage = 4f;
				c.damageType = DamageType.hold;
				c.preferredRange = 5f;
				c.projectilePrefab = projectile;
				c.projectileRange = 30f;
				// The projectile is spawned at 0.15 s and released at 0.45 s of the 0.9 s clip.
				UseClip(c, "chain_use", 0.9f, WrapMode.Once, ToConstruct("SpawnProjectile", 0.15f), ToConstruct("ReleaseProjectile", 0.45f));
			});
		}

		static Construct SummonAndThrowConstruct()
		{
			return ConstructPrefab<SummonAndThrow>("Summon And Throw", "summonandthrow", (go, c) =>
			{
				c.damage = 10f;
				c.preferredRange = 8f;
				// Medium objects are thrown. The Rage added in ArmFighter names heavy for the end
				// stage.
				c.throwObjectsOfType = ThrownObject.ThrownObjectType.medium;
				c.summonEffect = Host.Prefab("Summon Effect", e =>
				{
					e.AddComponent<ParticleEmitter>().minEnergy = 0.3f;
					e.GetComponent<ParticleEmitter>().maxEnergy = 0.3f;
					e.AddComponent<ParticleEffectCleaner>();
					e.AddComponent<FadeInLights>();
					Child(e, "Glow Light").AddComponent<Light>();
				});
				c.telekinesisEffect = Host.Prefab("Telekinesis Effect", e => e.AddComponent<ParticleEmitter>().emit = false);
				c.dischargeEffect = Burst("Discharge", Color.green);
				// Within the 1.2 s clip, the object is held at 0.4 s, the clip rewinds to the hold
				// at 0.45 s, and the object is thrown at 0.7 s.
				UseClip(c, "summonandthrow_use", 1.2f, WrapMode.Once,
					ToConstruct("HoldProjectile", 0.4f), ToConstruct("RewindToHold", 0.45f), ToConstruct("ThrowProjectile", 0.7f));
			});
		}

		static Construct SphereShieldConstruct()
		{
			// The sphere and warrior shields use a radius of 1.4, and the plain shield uses 1.5.
			return ConstructPrefab<SphereShield>("Sphere Shield", "sphereshield", (go, c) => Shield(go, c, 1.4f));
		}

		static Construct WarriorShieldConstruct()
		{
			return ConstructPrefab<WarriorShield>("Warrior Shield", "warriorshield", (go, c) => Shield(go, c, 1.4f));
		}

		static Construct PlainShieldConstruct()
		{
			return ConstructPrefab<ConstructShield>("Shield", "shield", (go, c) => Shield(go, c, 1.5f));
		}

		/// <summary>A shield: a trigger sphere around the fighter, tagged Shield, held with Block.</summary>
		static void Shield(GameObject go, ConstructShield c, float radius)
		{
			// This replaces the Construct tag set by ConstructPrefab, since compose runs after it.
			go.tag = "Shield";
			c.interactionType = Construct.InteractionType.requiresHold;
			c.deselectionSound = "";
			c.deflectionSounds = new string[0];
			c.flareColor = Color.white;
			c.flareRenderer = Mesh(go, "Flare", new Vector3(0f, 1f, 0f), Color.white).GetComponent<MeshRenderer>();
			SphereCollider sphere = go.AddComponent<SphereCollider>();
			sphere.isTrigger = true;
			// Centred 1 up with a radius of 1.4, the sphere covers heights from -0.4 to 2.4 around
			// the fighter's origin.
			sphere.center = new Vector3(0f, 1f, 0f);
			sphere.radius = radius;
			// A kinematic body lets bodiless projectile triggers register against the shield,
			// because a trigger contact needs a rigidbody on at least one side.
			Rigidbody rb = go.AddComponent<Rigidbody>();
			rb.isKinematic = true;
			rb.useGravity = false;
			c.usageAnimations = new[] { "block_use" };
			// All three shield types register the same block_use key with the same 1 s looping
			// spec, so each later registration overwrites an identical entry.
			useClips["block_use"] = new ClipSpec { length = 1f, wrap = WrapMode.Loop, events = new AnimationEvent[0] };
		}

		// ---------------------------------------------------------------- thrown objects and parts

		static GameObject ThrownPrefab(string name, ThrownObject.ThrownObjectType type, float damage, bool gas)
		{
			return Host.Prefab(name, go => ComposeThrown(go, type, damage, gas));
		}

		/// <summary>A throwable: a solid box with a body and a ThrownObject (or a gas bottle).</summary>
		static void ComposeThrown(GameObject go, ThrownObject.ThrownObjectType type, float damage, bool gas)
		{
			ThrownObject t;
			if (gas)
			{
				ThrownGasBottle bottle = go.AddComponent<ThrownGasBottle>();
				bottle.explosionPrefab = Burst("Gas Explosion", Color.yellow);
				t = bottle;
			}
			else
				t = go.AddComponent<ThrownObject>();
			t.objectType = type;
			t.damage = damage;
			t.damageType = DamageType.blunt;
			// Heavy objects topple after 3 hits, and light or medium ones after 1.
			t.toppleHits = type == ThrownObject.ThrownObjectType.heavy ? 3 : 1;
			t.moveInTime = 0.6f;
			t.holdProjectileTime = 0.3f;
			t.speed = 14f;
			t.hitEffect = Burst(go.name + " Hit", Color.white);
			// Blocking shows the same burst object as a hit.
			t.blockEffect = t.hitEffect;
			Mesh(go, "Body", Vector3.zero, Color.gray);
			go.AddComponent<BoxCollider>().size = Vector3.one * 0.8f;
			go.AddComponent<Rigidbody>().isKinematic = true;
		}

		/// <summary>An impact burst: a spark that scatters and fades, then goes.</summary>
		static GameObject Burst(string name, Color color)
		{
			return Host.Prefab(name, go =>
			{
				BreakStuff b = go.AddComponent<BreakStuff>();
				b.power = 0f;
				b.inertAfterSeconds = 0.2f;
				b.fadeAfterSeconds = 0.2f;
				b.fadeTime = 0.3f;
				Mesh(go, "Spark", Vector3.zero, color);
			});
		}

		static Material Mat(string name, Color color)
		{
			// Every call creates a new material, so each Mesh gets its own colour, and nothing is
			// shared between meshes.
			Material m = new Material(Shader.Find("Transparent/Diffuse"));
			m.name = name;
			m.color = color;
			return m;
		}

		/// <summary>A child with a mesh renderer of its own colour.</summary>
		static GameObject Mesh(GameObject parent, string name, Vector3 local, Color color)
		{
			GameObject go = Child(parent, name);
			go.transform.localPosition = local;
			go.AddComponent<MeshRenderer>().sharedMaterial = Mat(name, color);
			return go;
		}

		static GameObject Emitter(GameObject parent, string name)
		{
			GameObject go = Child(parent, name);
			ParticleEmitter e = go.AddComponent<ParticleEmitter>();
			// Both the emitter and its renderer start disabled.
			e.enabled = false;
			e.minEnergy = e.maxEnergy = 0.3f;
			go.AddComponent<ParticleRenderer>().enabled = false;
			return go;
		}

		/// <summary>A projectile's trigger sphere, with no body of its own: it meets what moves (the fighters'
		/// controllers, the shields' bodies), not the bodiless constructs it spawns beside.</summary>
		static void Trigger(GameObject go, float radius)
		{
			SphereCollider s = go.AddComponent<SphereCollider>();
			s.isTrigger = true;
			s.radius = radius;
		}

		/// <summary>A melee weapon's trigger box (no body, as Trigger).</summary>
		static void BoxTrigger(GameObject go, Vector3 center, Vector3 size)
		{
			BoxCollider b = go.AddComponent<BoxCollider>();
			b.isTrigger = true;
			b.center = center;
			b.size = size;
		}
	}
}
