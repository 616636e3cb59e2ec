using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>The cameras: the camera control, the fight cameras, shots and pans, shakes and jolts, the flight cutscene.</summary>
	public class CameraTests
	{
		const float frame = 1f / 60f;

		/// <summary>
		/// Starts the stage as the stage select leaves it: the menu background (music, buttons) kept,
		/// then the stage, which loads _Init itself.
		/// </summary>
		static void BootStage(int index)
		{
			Run.Boot("_MenuBackground");
			Host.Step();
			LoadingScreen.menuToLoad = Example.Scenes.stages[index];
			Application.LoadLevelAdditive(Example.Scenes.stages[index]);
			Run.Until(() => GameObject.FindWithTag("Player") != null && GameObject.FindWithTag("Opponent") != null, 300);
		}

		/// <summary>Runs until the log holds the text; the game time it was logged at.</summary>
		static float WhenLogged(string text, int max)
		{
			Run.Until(() => Run.Logged(text), max);
			return Time.time;
		}

		static T Phase<T>() where T : LevelPhase
		{
			return GameObject.FindWithTag("MatchStructure").GetComponentInChildren<T>();
		}

		/// <summary>Taps a key through the intro and the monologue, then runs the countdown until the fight starts.</summary>
		static void SkipToFight()
		{
			int i = 0;
			Run.Until(() =>
			{
				Input.SetKey(KeyCode.Space, i++ % 2 == 0 && !Phase<CountdownPhase>().running);
				return CombatPhase.inProgress;
			}, 1200);
			Input.SetKey(KeyCode.Space, false);
		}

		static Transform Cam { get { return Camera.main.transform; } }

		static GameObject Player { get { return GameObject.FindWithTag("Player"); } }

		/// <summary>The pose a camera script gives, as CameraControl asks it.</summary>
		static Vector3 PoseOf(CameraScript script)
		{
			Vector3 pos = Cam.position, fwd = Cam.forward, up = Cam.up;
			script.GetPositionAndLookVector(ref pos, ref fwd, ref up);
			return pos;
		}

		/// <summary>What the additive scripts add to the camera this frame: the camera's position less the active script's pose.</summary>
		static Vector3 AdditiveOffset()
		{
			CameraControl control = GameObject.FindWithTag("CameraSystem").GetComponent<CameraControl>();
			Vector3 pose = (Vector3)typeof(CameraControl).GetField("cameraPos", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(control);
			return Cam.position - pose;
		}

		[Fact]
		public void A_hard_cut_moves_the_camera_at_once_a_crossfade_eases_it_and_clearing_the_layer_falls_back_to_the_fight_camera()
		{
			BootStage(0);
			WhenLogged("cut to Countdown - Player Close", 1200);
			Vector3 close = GameObject.Find("Countdown - Player Close").transform.position;
			Assert.True((Cam.position - close).magnitude < 0.01f, "hard cut: camera at " + Cam.position + ", shot at " + close);

			WhenLogged("crossfade to Countdown - Wide over 0.5s", 120);
			CameraPanToTarget wide = GameObject.Find("Countdown - Wide").GetComponent<CameraPanToTarget>();
			Host.Step(15);
			Vector3 midway = Cam.position;
			Assert.True((midway - close).magnitude > 0.5f && (midway - PoseOf(wide)).magnitude > 0.5f, "midway " + midway);
			Host.Step(20);
			Assert.True((Cam.position - PoseOf(wide)).magnitude < 0.01f, "after the fade: camera at " + Cam.position + ", pan at " + PoseOf(wide));

			// The countdown clears the shots' layer: the camera eases back to the main script.
			WhenLogged("crossfade to CameraSystem over 1s", 600);
		}

		[Fact]
		public void The_fight_camera_follows_the_walking_player_and_fades_the_pillar_that_comes_between_them()
		{
			BootStage(0);
			SkipToFight();
			Host.Step(90);
			Renderer pillar = GameObject.Find("Pillar").GetComponent<Renderer>();
			Assert.Equal(1f, pillar.sharedMaterial.color.a);
			float camX = Cam.position.x, playerX = Player.transform.position.x;

			Input.SetAxis("Horizontal", -1);
			Run.Until(() => Player.transform.position.x < playerX - 1.5f, 120);
			Run.Until(() => pillar.sharedMaterial.name.StartsWith("Camera Occluder Faded") && pillar.sharedMaterial.color.a <= 0.2f, 120);
			Run.Until(() => Player.transform.position.x < playerX - 5, 240);
			Input.SetAxis("Horizontal", 0);
			Assert.True(Cam.position.x < camX - 2.5f, "camera x " + camX + " -> " + Cam.position.x);

			// Past the pillar it fades back and gets its own material again.
			Run.Until(() => pillar.sharedMaterial.name == "Pillar Stone", 60);
			Assert.Equal(1f, pillar.sharedMaterial.color.a);
		}

		[Fact]
		public void After_a_rounds_respawn_the_fight_camera_follows_the_new_player()
		{
			BootStage(0);
			SkipToFight();
			Host.Step(60);
			// The round result resets every phase; the combat phase respawns both fighters.
			GameObject old = Player;
			GameObject.FindWithTag("CombatPhase").GetComponent<CombatPhase>().Reset();
			Run.Until(() => Player != null && Player != old, 10);
			Host.Step(30);
			float camX = Cam.position.x, playerX = Player.transform.position.x;
			Input.SetAxis("Horizontal", 1);
			Run.Until(() => Player.transform.position.x > playerX + 4, 240);
			Input.SetAxis("Horizontal", 0);
			Host.Step(30);
			Assert.True(Cam.position.x > camX + 3, "camera x " + camX + " -> " + Cam.position.x);
		}

		[Fact]
		public void The_intro_pans_play_for_their_durations_and_look_at_their_subjects()
		{
			BootStage(0);
			float flyover = WhenLogged("cut to Intro - Fly-over", 300);
			CameraPanToTarget pan = GameObject.Find("Intro - Fly-over").GetComponent<CameraPanToTarget>();
			Assert.True(pan.playing);
			Host.Step(90);
			// It zooms out from 45 to 60 degrees as it flies.
			Assert.InRange(Camera.main.fieldOfView, 46f, 59f);
			float opponent = WhenLogged("cut to Intro - Opponent", 200);
			Assert.False(pan.playing);
			float player = WhenLogged("crossfade to Intro - Player over 1s", 200);
			float monologue = WhenLogged("crossfade to Monologue - Opponent over 0.5s", 200);
			Assert.InRange(opponent - flyover, 3f - 2 * frame, 3f + 2 * frame);
			Assert.InRange(player - opponent, 2f - 2 * frame, 2f + 2 * frame);
			Assert.InRange(monologue - player, 2f - 2 * frame, 2f + 3 * frame);

			// The opponent's shot looked at the opponent's head.
			CameraPanToTarget opponentPan = GameObject.Find("Intro - Opponent").GetComponent<CameraPanToTarget>();
			Assert.Equal("Bip01 Head", opponentPan.target.name);
			Assert.True(opponentPan.target.IsChildOf(GameObject.FindWithTag("Opponent").transform));
		}

		[Fact]
		public void Using_the_giant_fist_eases_to_a_shot_over_the_players_shoulder_and_back()
		{
			BootStage(0);
			SkipToFight();
			Host.Step(30);
			Input.SetButton("Construct2", true);
			Host.Step(3);
			Input.SetButton("Construct2", false);
			Host.Step(30);
			Input.SetButton("Use", true);
			Host.Step(3);
			Input.SetButton("Use", false);
			Run.Until(() => Run.Logged("crossfade to Shoulder Left over 0.4s") || Run.Logged("crossfade to Shoulder Right over 0.4s"), 60);
			Host.Step(25);
			CameraFixedSpot shot = GameObject.FindWithTag("ConstructCamera").GetComponentsInChildren<CameraFixedSpot>()
				.First(spot => Run.Logged("crossfade to " + spot.name));
			Assert.True((Cam.position - shot.transform.position).magnitude < 0.01f, "camera " + Cam.position + " shot " + shot.transform.position);
			// The shot rides along behind the player and looks at the opponent's chest.
			Assert.True(shot.transform.position.x < Player.transform.position.x);
			Assert.Equal("Bip01 Spine", shot.target.name);
			int from = Host.log.Count;
			Run.Until(() => Host.log.FindIndex(from, l => l.Contains("crossfade to CameraSystem over 0.4s")) >= 0, 300);
		}

		[Fact]
		public void A_constructs_hit_on_the_player_shakes_the_camera_and_the_hangar_jolts_it()
		{
			BootStage(0);
			SkipToFight();
			// The opponent's constructs hit the player; each hit shakes the camera for half a second.
			int before = Host.log.FindAll(l => l.Contains("CameraShaker: shake")).Count;
			Run.Until(() => Host.log.FindAll(l => l.Contains("CameraShaker: shake")).Count > before, 900);
			Host.Step();
			float shaken = 0;
			for (int i = 0; i < 10; i++, Host.Step())
				shaken = Mathf.Max(shaken, AdditiveOffset().magnitude);
			// at most the hit's power (0.1 here) along each of the view's two axes
			Assert.InRange(shaken, 0.001f, 0.15f);
			Run.Until(() => AdditiveOffset().magnitude == 0, 60);

			// The hangar's train mover jolts the camera every two seconds, each jolt out and back.
			BootStage(2);
			float jolt = 0;
			for (int i = 0; i < 240; i++, Host.Step())
				jolt = Mathf.Max(jolt, AdditiveOffset().magnitude);
			Assert.InRange(jolt, 0.01f, 0.051f);
		}

		[Fact]
		public void A_pillar_that_leaves_the_view_and_comes_back_at_once_stays_faded()
		{
			BootStage(0);
			SkipToFight();
			Host.Step(90);
			Transform pillar = GameObject.Find("Pillar").transform;
			Renderer look = pillar.GetComponent<Renderer>();
			Vector3 away = pillar.position, between = Vector3.Lerp(Cam.position, Player.transform.position + Vector3.up, 0.5f);
			pillar.position = between;
			Run.Until(() => look.sharedMaterial.color.a <= 0.2f, 30);
			pillar.position = away;
			Host.Step();
			pillar.position = between;
			Host.Step(30);
			Assert.StartsWith("Camera Occluder Faded", look.sharedMaterial.name);
			Assert.True(look.sharedMaterial.color.a <= 0.2f, "alpha " + look.sharedMaterial.color.a);
		}

		class Listener : MonoBehaviour
		{
			public int heard;
			void Heard() { heard++; }
		}

		[Fact]
		public void A_shots_event_reaches_the_object_of_any_tag_it_names()
		{
			BootStage(0);
			Listener music = GameObject.FindWithTag("Music").AddComponent<Listener>();
			GameObject.FindWithTag("CameraPans").GetComponent<CameraPanManager>().GetPanSequenceFor(LevelPhaseType.intro).shots[0].events.Add(new CameraShot.MessageTrigger { messageName = "Heard", targetTag = "Music" });
			WhenLogged("cut to Intro - Fly-over", 300);
			Host.Step(2);
			Assert.Equal(1, music.heard);
		}

		[Fact]
		public void The_flight_round_takes_off_through_the_cutscenes_cameras_and_lands_the_player_on_its_spot_before_the_fight()
		{
			// Sinestro's third round is flown: one round won, one lost, through the phases.
			BootStage(1);
			SkipToFight();
			Run.ToRound(3);
			GameObject player = Player;
			Vector3 start = player.transform.position;
			TrailRenderer trail = player.transform.Find("Trail Left").GetComponent<TrailRenderer>();
			Assert.False(trail.enabled);

			// The take-off: the screen's camera is the cutscene's animation camera, on the bone.
			WhenLogged("cut to Flight - Take-off", 60);
			Host.Step(40);
			Transform bone = player.transform.Find("Camera Bone");
			Assert.True((Cam.position - bone.position).magnitude < 0.01f, "camera " + Cam.position + " bone " + bone.position);
			Assert.True(trail.enabled);
			Host.Step(120);
			// The climb heads three quarters of the way to the landing spot, so it stays between the two.
			Vector3 spot = GameObject.FindWithTag("FlightCutSceneTargetPlayer").transform.position;
			Assert.True((player.transform.position - start).magnitude + (player.transform.position - spot).magnitude < (spot - start).magnitude + 0.01f, "taking off: " + player.transform.position);
			Assert.True(Run.Logged("crossfade to Flight Chase Spot over 0.3s"));
			Assert.True(player.transform.Find("Flight Speed Lines").GetComponent<ParticleEmitter>().enabled);
			float shaken = 0;
			for (int i = 0; i < 20; i++, Host.Step())
				shaken = Mathf.Max(shaken, AdditiveOffset().magnitude);
			Assert.True(shaken > 0, "the wind shakes the camera");

			// It has flown in, landed on its spot at Sinestro's height and put its effects away when the fight starts;
			// the landing hands the screen back to the fight camera.
			int chase = Host.log.FindIndex(l => l.Contains("crossfade to Flight Chase Spot"));
			Run.Until(() => CombatPhase.inProgress, 900);
			Transform enemy = GameObject.FindWithTag("Opponent").transform;
			Vector3 landing = GameObject.FindWithTag("FlightCutSceneTargetPlayer").transform.position;
			Assert.True((player.transform.position - landing).magnitude < 0.01f, "at " + player.transform.position + ", spot " + landing);
			Assert.Equal(enemy.position.y, player.transform.position.y, 2);
			Assert.False(player.transform.Find("Flight Ring").GetComponent<ParticleEmitter>().emit);
			Assert.False(trail.enabled);
			Run.Until(() => Host.log.FindIndex(chase, l => l.Contains("crossfade to CameraSystem over 1s")) > chase, 60);
			// Both fighters hover.
			foreach (string tag in new[] { "Player", "Opponent" })
				Assert.True(GameObject.FindWithTag(tag).GetComponent<CharacterMovementController>().flying);
			Run.Until(() => player.GetComponentInChildren<Animation>().IsPlaying("fly_idle"), 30);

			// Held right, the player stops at Sinestro, as in the grounded rounds.
			Run.Quiet();
			Run.Walk(1f, 600, () => Assert.True(player.transform.position.x < enemy.position.x - 0.7f, "through the opponent at " + player.transform.position));
			Assert.True(player.transform.position.x > enemy.position.x - 0.9f);
		}
	}
}
