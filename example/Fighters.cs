/*
 * Builds the fighter prefabs and reports on fighters at run time. PlayerFighter and EnemyFighter
 * each call Fighter for what both share (capsule, character components, skeleton, target points,
 * clips and sounds) and Movement for speeds. They then plug their own input source into a
 * CharacterGameController: the keyboard controller for the player, AIInput steered by an AIBrain
 * for the opponent. The two clip tables drive both the clips Fighter adds and the names ClipNames
 * yields. FighterState walks ClipNames to list the clips playing.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

namespace Example
{
	/// <summary>
	/// The fighter prefabs, as the editor's prefabs would hold them: the player (tag Player, driven
	/// by the Input Manager) and one opponent per stage (tag Opponent, driven by its AI). Each has a
	/// model child with the skeleton's bones, the Animation with every clip the code names, and the
	/// character's sounds.
	/// </summary>
	public static partial class Scenes
	{
		/// <summary>The opponent of each stage, in stage order: prefab name and the key of its text ids.</summary>
		static readonly string[] opponents = { "Kilowog", "Sinestro", "Hammond" };

		/// <summary>The movement clips (standing) with their flying counterparts.</summary>
		static readonly string[,] movementClips =
		{
			{ "idle", "fly_idle" },
			{ "walk", "fly_forward" },
			{ "walkBack", "fly_back" },
			{ "run", "fly_forward" },
			{ "runBack", "fly_back" },
			{ "jumpUp", "fly_idle" },
			{ "fallDown", "fly_idle" },
		};

		/// <summary>The action clips, the same in every mode: name, length in seconds, layer. (The
		/// hit and fall clips come with the fighter's constructs, ArmFighter.)</summary>
		static readonly object[,] actionClips =
		{
			{ "prejump", 0.2f, 1 },
			{ "land", 0.3f, 1 },
			{ "stepLeft", 0.4f, 1 },
			{ "stepRight", 0.4f, 1 },
			{ "jumpscene_prep", 1f, 2 },
			{ "jumpscene_loop", 1f, 2 },
			{ "jumpscene_end", 1f, 2 },
		};

		/// <summary>The player's fighter.</summary>
		static GameObject PlayerFighter(int stage)
		{
			return Host.Prefab("Player", root =>
			{
				root.tag = "Player";
				Fighter(root, "player");
				// Fighter is what adds the Character, so this lookup must come after it or it
				// finds nothing.
				root.GetComponent<Character>().nameID = "player_name";

				PlayerInputController keys = root.AddComponent<PlayerInputController>();
				CharacterGameController input = root.AddComponent<CharacterGameController>();
				// The opponent plugs AIInput into this same field; the keyboard controller is what
				// makes this fighter the player.
				input.collectFrom = keys;
				// Reuses the CharacterController that Fighter added, so this line also depends on
				// Fighter running first.
				root.AddComponent<PlayerGroundedChecker>().controller = root.GetComponent<CharacterController>();
				Movement(root);

				// Over-the-shoulder points the fight camera swings to when the fighters are far apart.
				PlayerCameraTargets shoulders = root.AddComponent<PlayerCameraTargets>();
				// Children of the root, so they move and turn with the fighter: 1.2 to each side,
				// 2 up and 2.5 behind.
				shoulders.targetLeft = Child(root, "Camera Target Left").transform;
				shoulders.targetLeft.localPosition = new Vector3(-1.2f, 2f, -2.5f);
				shoulders.targetRight = Child(root, "Camera Target Right").transform;
				shoulders.targetRight.localPosition = new Vector3(1.2f, 2f, -2.5f);

				// The debug bar of the held buttons; on with the host's setting GAME_INPUT_BAR=on.
				InputDebugger debug = root.AddComponent<InputDebugger>();
				debug.controller = input;
				// Only the exact value "on" turns the bar on; an unset variable gives null, which
				// leaves it off.
				debug.enabled = System.Environment.GetEnvironmentVariable("GAME_INPUT_BAR") == "on";
			});
		}

		/// <summary>The stage's opponent, driven by its AI.</summary>
		static GameObject EnemyFighter(int stage)
		{
			// The stage indexes the table directly (0 Kilowog, 1 Sinestro, 2 Hammond); any other
			// index throws IndexOutOfRangeException before the prefab is built.
			string who = opponents[stage];
			// The lowercased name prefixes every text id and sound name, e.g. "sinestro_introtext"
			// and "sinestro_hurt_1".
			string key = who.ToLowerInvariant();
			return Host.Prefab(who, root =>
			{
				root.tag = "Opponent";
				Fighter(root, key);
				Character c = root.GetComponent<Character>();
				c.nameID = key;
				c.dialogueID = key + "_introtext";
				c.dialogueRevisitID = key + "_introtext_revisit";
				c.victoryTextID = key + "_won";
				c.defeatTextID = key + "_lost";
				c.resultWonID = key + "_result_title_won";
				c.resultLostID = key + "_result_title_lost";
				c.levelID = key + "_levelname";
				// The uppercased name picks the result image element, e.g. "HAMMOND_RESULT_IMAGE".
				c.imageElement2D = who.ToUpperInvariant() + "_RESULT_IMAGE";
				// Ten more XP per stage: stage 0 gives 10, stage 2 gives 30.
				c.xpOnVictory = 10 * (stage + 1);

				root.GetComponent<CharacterStats>().maxXPHealthFactor = 1.5f;

				AIInput ai = root.AddComponent<AIInput>();
				CharacterGameController input = root.AddComponent<CharacterGameController>();
				input.collectFrom = ai;
				root.AddComponent<PlayerGroundedChecker>().controller = root.GetComponent<CharacterController>();
				Movement(root);

				// The brain and the game controller share the one AIInput instance, so the brain's
				// decisions reach the controller through it.
				AIBrain brain = root.AddComponent<AIBrain>();
				brain.input = ai;
				brain.rangeRadius = 15f;
			});
		}

		/// <summary>What every fighter has: body, character, meta, stats, animation and sounds.</summary>
		static void Fighter(GameObject root, string key)
		{
			// A height of 1.8 centred at 0.9 puts the capsule's bottom at the root's origin and
			// its top at 1.8.
			CharacterController body = root.AddComponent<CharacterController>();
			body.height = 1.8f;
			body.radius = 0.4f;
			body.center = new Vector3(0f, 0.9f, 0f);

			root.AddComponent<Character>();
			root.AddComponent<CharacterMeta>();
			root.AddComponent<CharacterStats>();
			root.AddComponent<DamageSensitivity>();

			// The model: the skeleton the animation drives.
			GameObject model = Child(root, "Model");
			// The chain stacks up to the head at 1 + 0.35 + 0.3 + 0.15 = 1.8 above the model,
			// level with the capsule's top. The feet sit at 1 - 0.95 = 0.05.
			GameObject hips = Child(model, "Bip01");
			hips.transform.localPosition = new Vector3(0f, 1f, 0f);
			GameObject chest = Child(hips, "Bip01 Spine");
			chest.transform.localPosition = new Vector3(0f, 0.35f, 0f);
			GameObject neck = Child(chest, "Bip01 Neck");
			neck.transform.localPosition = new Vector3(0f, 0.3f, 0f);
			GameObject head = Child(neck, "Bip01 Head");
			head.transform.localPosition = new Vector3(0f, 0.15f, 0f);
			GameObject leftHand = Child(chest, "Bip01 L Hand");
			leftHand.transform.localPosition = new Vector3(-0.5f, 0f, 0.2f);
			GameObject rightHand = Child(chest, "Bip01 R Hand");
			rightHand.transform.localPosition = new Vector3(0.5f, 0f, 0.2f);
			GameObject leftFoot = Child(hips, "Bip01 L Foot");
			leftFoot.transform.localPosition = new Vector3(-0.15f, -0.95f, 0f);
			GameObject rightFoot = Child(hips, "Bip01 R Foot");
			rightFoot.transform.localPosition = new Vector3(0.15f, -0.95f, 0f);
			// A child of the root rather than the model, 0.5 above the head.
			GameObject above = Child(root, "Above");
			above.transform.localPosition = new Vector3(0f, 2.3f, 0f);

			TargetLocator targets = root.AddComponent<TargetLocator>();
			targets.root = hips.transform;
			targets.chest = chest.transform;
			targets.wrist = rightHand.transform;
			targets.neck = neck.transform;
			targets.ankle = leftFoot.transform;
			targets.head = head.transform;
			targets.above = above.transform;
			root.AddComponent<CharacterCameraTargets>().head = head.transform;

			// Turning this off means no clip starts by itself; each one plays only once it is
			// asked for by name.
			Animation animation = model.AddComponent<Animation>();
			animation.playAutomatically = false;
			List<CharacterAnimationSets.AnimationEntry> entries = new List<CharacterAnimationSets.AnimationEntry>();
			// Several rows share a flying clip: fly_idle serves idle, jumpUp and fallDown. Add
			// returns false on a repeat, so each clip is added once, and the seven rows yield ten
			// clips.
			HashSet<string> added = new HashSet<string>();
			for (int i = 0; i < movementClips.GetLength(0); i++)
			{
				string name = movementClips[i, 0], flying = movementClips[i, 1];
				if (added.Add(name)) animation.AddClip(MovementClip(name), name);
				if (added.Add(flying)) animation.AddClip(MovementClip(flying), flying);
				// The entry names the clip to use in each mode: the row's first column when
				// standing, its second when flying.
				entries.Add(Entry(name, name, flying));
			}
			for (int i = 0; i < actionClips.GetLength(0); i++)
			{
				string name = (string)actionClips[i, 0];
				// The table holds boxed values, so each cast must match the boxed type exactly. A
				// length written as an int literal, such as 1 instead of 1f, would throw
				// InvalidCastException here.
				AnimationClip clip = new AnimationClip(name, (float)actionClips[i, 1]);
				// Only the middle jump-scene clip loops; every other action plays once.
				clip.wrapMode = name == "jumpscene_loop" ? WrapMode.Loop : WrapMode.Once;
				if (name == "prejump") clip.AddEvent(new AnimationEvent { functionName = "PlayJumpSound", time = 0f });
				animation.AddClip(clip, name);
				// Action clips play on layers 1 and 2, above the movement clips on the default
				// layer 0.
				animation[name].layer = (int)actionClips[i, 2];
				// Actions look the same in both modes, so both modes name the same clip.
				entries.Add(Entry(name, name, name));
			}

			CharacterAnimationSets sets = root.AddComponent<CharacterAnimationSets>();
			sets.animations = entries.ToArray();
			// Names with no clip count as no animation (CharacterMovementAnimation relies on it).
			sets.generateExceptions = false;

			// Clips fade in over 0.3 s by default; the short actions listed below take 0.1 s.
			AnimationProperties props = root.AddComponent<AnimationProperties>();
			props.defaultFadeInTime = 0.3f;
			props.clipFades = new[]
			{
				Fade("prejump", 0.1f), Fade("land", 0.1f), Fade("stepLeft", 0.1f), Fade("stepRight", 0.1f),
			};

			// These names must match the first column of movementClips, or no clip will be found
			// for them.
			CharacterMovementAnimation moves = root.AddComponent<CharacterMovementAnimation>();
			moves.idleAnimation = "idle";
			moves.walkAnimation = "walk";
			moves.walkBackAnimation = "walkBack";
			moves.runAnimation = "run";
			moves.runBackAnimation = "runBack";
			moves.jumpUpAnimation = "jumpUp";
			moves.fallDownAnimation = "fallDown";

			// Sits on the model, the object that carries the Animation, since Unity sends a clip's
			// animation events such as PlayFootstepSoundLeft to that object.
			CharacterSounds sounds = model.AddComponent<CharacterSounds>();
			sounds.leftFoot = leftFoot;
			sounds.rightFoot = rightFoot;
			sounds.footstepSoundClips = new[] { "footstep_1", "footstep_2", "footstep_3" };
			sounds.hurtSounds = new[] { key + "_hurt_1", key + "_hurt_2" };
			sounds.fallOverSounds = new[] { key + "_fallover" };
			sounds.attackSounds = new[] { key + "_attack_1", key + "_attack_2" };
			sounds.jumpSounds = new[] { key + "_jump" };
			sounds.smirkSounds = new[] { key + "_smirk" };
		}

		static void Movement(GameObject root)
		{
			CharacterMovementController move = root.AddComponent<CharacterMovementController>();
			move.moveSpeed = 3f;
			move.sideStepSpeed = 5f;
			move.jumpSpeed = 6f;
		}

		/// <summary>A looping movement clip; walking and running clips step with both feet.</summary>
		static AnimationClip MovementClip(string name)
		{
			bool walking = name.StartsWith("walk"), running = name.StartsWith("run");
			// walk and walkBack last 1 s, run and runBack 0.7 s, jump and fall clips 0.5 s, and
			// idle and every fly_ clip 2 s.
			float length = walking ? 1f : running ? 0.7f : name.StartsWith("jump") || name.StartsWith("fall") ? 0.5f : 2f;
			AnimationClip clip = new AnimationClip(name, length);
			clip.wrapMode = WrapMode.Loop;
			if (walking || running)
			{
				// Footsteps fall a quarter and three quarters of the way through: 0.25 and 0.75
				// for a walk, 0.175 and 0.525 for a run.
				clip.AddEvent(new AnimationEvent { functionName = "PlayFootstepSoundLeft", time = length * 0.25f });
				clip.AddEvent(new AnimationEvent { functionName = "PlayFootstepSoundRight", time = length * 0.75f });
			}
			return clip;
		}

		static CharacterAnimationSets.AnimationEntry Entry(string name, string standing, string flying)
		{
			CharacterAnimationSets.AnimationEntry e = new CharacterAnimationSets.AnimationEntry();
			e.animationName = name;
			e.animationsPerMode = new[]
			{
				new CharacterAnimationSets.AnimationForMode { mode = CharacterAnimationSets.AnimationMode.standing, name = standing },
				new CharacterAnimationSets.AnimationForMode { mode = CharacterAnimationSets.AnimationMode.flying, name = flying },
			};
			return e;
		}

		static AnimationProperties.ClipFade Fade(string clip, float time)
		{
			return new AnimationProperties.ClipFade { clipName = clip, fadeInTime = time };
		}

		/// <summary>
		/// One line on a fighter (by tag Player/Opponent or by object name): position, facing,
		/// grounded, the measured movement, the clips playing with their weights, and the moves
		/// prevented.
		/// </summary>
		public static string FighterState(string name)
		{
			GameObject go = null;
			// Only the two tag names are looked up by tag; any other name, or a tag with no
			// object, falls back to a search by object name.
			if (name == "Player" || name == "Opponent") go = GameObject.FindWithTag(name);
			if (go == null) go = GameObject.Find(name);
			// A missing object or a missing Character gives a one-line message, never null.
			if (go == null) return name + ": not found";
			Character c = go.GetComponent<Character>();
			if (c == null) return name + ": no Character";
			StringBuilder s = new StringBuilder();
			s.Append(go.name).Append(": position ").Append(go.transform.position).Append(" forward ").Append(go.transform.forward);
			s.Append(" grounded ").Append(c.groundedChecker.isGrounded);
			s.Append(" motion ").Append(c.movementAnimation.movementType).Append('/').Append(c.movementAnimation.horizontalDirection);
			s.Append(" mode ").Append(c.animation.currentMode);
			s.Append(" clips");
			// The Animation sits on the model child, so the search has to look below the root.
			Animation anim = go.GetComponentInChildren<Animation>();
			foreach (string clip in ClipNames())
			{
				// The indexer finds a state for every name only on fighters built by Fighter;
				// clips that are not enabled are left out of the line.
				AnimationState st = anim[clip];
				if (st.enabled)
					s.Append(' ').Append(clip).Append('(').Append(st.weight.ToString("0.00")).Append(')');
			}
			List<string> prevented = new List<string>();
			// Every MoveType value is checked; when nothing is prevented the line ends with empty
			// brackets.
			foreach (MoveType t in Enum.GetValues(typeof(MoveType)))
				if (!c.meta.IsAllowed(t)) prevented.Add(t.ToString());
			s.Append(" prevented [").Append(string.Join(",", prevented)).Append(']');
			return s.ToString();
		}

		static IEnumerable<string> ClipNames()
		{
			// Yields the movement clips, then the flying clips, then the actions. The flying names
			// are written here rather than read from the table, so they must be kept in step with
			// the second column of movementClips.
			for (int i = 0; i < movementClips.GetLength(0); i++)
				yield return movementClips[i, 0];
			foreach (string fly in new[] { "fly_idle", "fly_forward", "fly_back" }) yield return fly;
			for (int i = 0; i < actionClips.GetLength(0); i++) yield return (string)actionClips[i, 0];
		}
	}
}
