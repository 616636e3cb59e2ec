using UnityEngine;

namespace Example
{
	/// <summary>
	/// The smaller parts a stage holds beside its fight: the fighters' voices and arm glows, each
	/// stage's ambience, the trigger at the arena's edge, the hangar's smoke; and the constructs' parts
	/// that the construct prefabs name (the flying round's chain wrap, the falling rock), and the stage
	/// loading screen's viewport camera.
	/// </summary>
	public static partial class Scenes
	{
		/// <summary>The stage's ambience, edge trigger and smoke, and the fighters' voices and arm glows.</summary>
		static void Parts(GameObject stage, int index, params GameObject[] fighters)
		{
			foreach (GameObject fighter in fighters)
			{
				// The model's hit and fall clips pass their voices up to the root, which hands them to
				// the model's CharacterSounds.
				fighter.AddComponent<ForwardToCharacterSounds>();
				CharacterCombatController combat = fighter.GetComponent<CharacterCombatController>();
				Animation anim = fighter.GetComponentInChildren<Animation>();
				foreach (string hit in combat.hitAnimations)
					anim[hit].clip.AddEvent(Event("PlayHurtSound", 0f));
				anim[combat.fallOverAnimation].clip.AddEvent(Event("PlayFallOverSound", 0f));
				// A glow on each hand that the launchers grow while selected.
				foreach (Transform hand in new[] { combat.leftSpawnpoint, combat.rightSpawnpoint })
				{
					GameObject glow = Child(hand.gameObject, "Arm Glow");
					ParticleEmitter emitter = glow.AddComponent<ParticleEmitter>();
					emitter.minSize = 0.05f;
					emitter.minEnergy = emitter.maxEnergy = 0.3f;
					glow.AddComponent<ParticleRenderer>();
					glow.AddComponent<ArmEffect>().emitter = emitter;
				}
			}

			// The ambience is registered with the stage alone: it starts in the stage's first frame, before
			// a stage started on its own has _Init (CheckForInit loads it a frame later).
			GameObject ambience = Child(stage, "Ambience");
			string id = index == 2 ? "ambience_hangar" : "ambience_planetoa";
			ambience.AddComponent<ManagedAudio>().audioElements.Add(new AudioElement { name = id, clip = new AudioClip("sfx_" + id, 20f) });
			ambience.AddComponent<PlayAmbient>().soundID = id;

			// A strip on the floor along the west wall, behind the player's start and below the chest-high
			// line the projectiles fly.
			GameObject edge = Child(stage, "Arena Edge");
			edge.transform.position = new Vector3(2.5f - arenaHalfSize, 0.25f, 0f);
			BoxCollider box = edge.AddComponent<BoxCollider>();
			box.isTrigger = true;
			box.size = new Vector3(5f, 0.5f, 2 * arenaHalfSize);
			edge.AddComponent<PlaySoundOnTriggerEnter>().sounds = new[] { "arena_edge" };

			if (index == 2)
				Mesh(stage, "Smoke Plane", new Vector3(0f, 7f, arenaHalfSize - 1f), Color.gray).AddComponent<SmokeAnimator>().speed = 0.05f;
		}

		/// <summary>
		/// The chain that wraps a flying fighter at the neck (there is no ground for a ball to drag):
		/// held by its joints until hacked apart, when the links scatter.
		/// </summary>
		static GameObject ChainWrapPrefab()
		{
			return ConstructPrefab<ChainWrapAttachment>("Chain Wrap Attachment", "chain_wrap", (go, a) =>
			{
				a.duration = 8f;
				a.damageType = DamageType.hold;
				a.stuckAnimations = new[] { "cage_stuck" };
				BreakStuff b = Debris(go);
				b.explodeOnStart = false;
				// The links fade once the broken chain has let go of the victim (2 s after breaking).
				b.fadeAfterSeconds = 2f;
				for (int i = 0; i < 3; i++)
				{
					GameObject link = Mesh(go, "Link " + i, new Vector3(0f, -0.25f * i, 0.2f), Color.green);
					link.AddComponent<Rigidbody>().useGravity = false;
					link.AddComponent<HingeJoint>();
				}
				go.AddComponent<DestructableChain>().health = 30f;
			}).gameObject;
		}

		/// <summary>
		/// A launcher whose projectile is a rock that falls from above onto the target and shatters
		/// into pieces that sound their crash.
		/// </summary>
		static Construct RockConstruct()
		{
			GameObject broken = Host.Prefab("Broken Rock", go =>
			{
				Debris(go);
				for (int i = 0; i < 3; i++)
					Mesh(go, "Shard " + i, new Vector3(0.3f * (i - 1), 0f, 0f), Color.gray).AddComponent<Rigidbody>();
				go.AddComponent<PlaySound>().soundIDs = new[] { "hammondobjectimpact0", "hammondobjectimpact1", "hammondobjectimpact2" };
			});
			RockProjectile rock = ConstructPrefab<RockProjectile>("Rock Projectile", "rock_projectile", (go, p) =>
			{
				p.damage = 12f;
				p.toppleHits = 3;
				p.life = 1.5f;
				p.brokenRockPrefab = broken;
				Mesh(go, "Rock", Vector3.zero, Color.gray);
				Trigger(go, 0.5f);
			});
			return ConstructPrefab<PowerBlast>("Rock Fall", "rockfall", (go, c) =>
			{
				c.damage = 12f;
				c.preferredRange = 8f;
				c.projectilePrefab = rock;
				c.projectileRange = 30f;
				UseClip(c, "rockfall_use", 0.8f, WrapMode.Once, ToConstruct("SpawnProjectile", 0.3f));
			});
		}

		/// <summary>The stage loading screen's preview camera, drawn into the layout's VIEWPORT element.</summary>
		static void ViewportCamera(GameObject root)
		{
			GameObject cam = Child(root, "Viewport Camera");
			Camera camera = cam.AddComponent<Camera>();
			camera.depth = 1f;
			camera.clearFlags = CameraClearFlags.Depth;
			cam.AddComponent<Element2DViewport>().element2DIdentifier = "VIEWPORT";
		}
	}
}
