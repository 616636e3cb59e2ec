/*
 * Drives a real stage through its match. BootStage loads the menu background and adds a stage,
 * ToCombat or ToCombatStart press Return through the intro and monologue, and WinRound hits the
 * opponent until it falls. Each test then checks the phases under the MatchStructure object, the
 * recorded GUI draws, the audio log, the save data or the score. Helpers advance the host step by
 * step, so all timings are counted in steps. The last test builds its own chain of Step phases
 * instead of a stage and counts the callbacks each phase receives.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>The match: phase chain, intro, countdown, rounds, scoring, result screen, HUD, pause, faders.</summary>
	public class MatchTests
	{
		/// <summary>
		/// Counts the phase callbacks so a test can see how often each one fired.
		/// </summary>
		class Step : LevelPhase
		{
			public int initialized, activated, deactivated;
			public override void Initialize() { initialized++; }
			public override void OnActivate() { activated++; }
			public override void OnDeactivate() { deactivated++; }
		}

		static Step NewStep(string name)
		{
			return new GameObject(name).AddComponent<Step>();
		}

		/// <summary>
		/// Starts the stage as the loading screen leaves it: the menu background (button manager, music,
		/// option buttons) loaded, the stage added, which loads _Init itself; runs until the fighters stand.
		/// </summary>
		static void BootStage(int index = 0)
		{
			Run.Boot("_MenuBackground");
			EncryptedPrefs.SetData(string.Empty);
			Host.Step();
			LoadingScreen.menuToLoad = Example.Scenes.stages[index];
			Application.LoadLevelAdditive(Example.Scenes.stages[index]);
			// The stage is ready once both fighters, tagged Player and Opponent, exist.
			Run.Until(() => GameObject.FindWithTag("Player") != null && GameObject.FindWithTag("Opponent") != null, 300);
		}

		static void Press(KeyCode key)
		{
			// The key is held for one step and released for one, so the press and the release each
			// fall in a frame of their own.
			Input.SetKey(key, true);
			Host.Step();
			Input.SetKey(key, false);
			Host.Step();
		}

		static T Phase<T>() where T : LevelPhase
		{
			// Returns the first T found on the tagged object or below it.
			return GameObject.FindWithTag("MatchStructure").GetComponentInChildren<T>();
		}

		/// <summary>Skips the intro and the monologue by key and runs the countdown until the fight is on.</summary>
		static void ToCombat()
		{
			Run.Until(() => Phase<IntroPhase>().running, 120);
			// Runs at most 40 rounds of twenty steps and a press, so a chain that never reaches
			// the countdown still ends the loop.
			for (int i = 0; i < 40 && !Phase<CountdownPhase>().running; i++)
			{
				Host.Step(20);
				Press(KeyCode.Return);
			}
			Run.Until(() => CombatPhase.inProgress, 900);
		}

		static GameObject Opponent { get { return GameObject.FindWithTag("Opponent"); } }

		/// <summary>Hits the opponent (blunt, 20) through its combat controller until it is down.</summary>
		static void WinRound()
		{
			GameObject enemy = Opponent;
			// Hits repeat, eight steps apart, for as long as the opponent's stats count it as
			// alive.
			while (enemy.GetComponent<CharacterStats>().alive)
			{
				enemy.GetComponent<CharacterCombatController>().DoHarm(20f, DamageType.blunt, 0, true, 1f);
				Host.Step(8);
			}
		}

		static bool Drawn(string text)
		{
			return GUI.draws.Exists(d => d.ToString().Contains(text));
		}

		static int Frame(GUIVisual v)
		{
			// Reads the private currentFrame field by reflection; if the field is renamed,
			// GetField finds nothing and this line throws.
			return (int)typeof(GUIVisual).GetField("currentFrame", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(v);
		}

		[Fact]
		public void The_intro_fades_in_with_controls_off_and_a_key_skips_it_and_the_monologue_types_the_opponents_line()
		{
			BootStage();
			Run.Until(() => Phase<IntroPhase>().running, 120);
			// Alpha 1 means the fader fully covers the screen as the intro begins.
			Assert.Equal(1f, Fader.color.a);
			Transform player = GameObject.FindWithTag("Player").transform;
			Assert.False(player.GetComponent<Character>().controlAllowed);
			// Movement held through the intro and the monologue moves nobody.
			Vector3 start = player.position;
			Input.SetAxis("Horizontal", 1);
			Host.Step(30);
			// After 30 steps the fade is part way done, neither covered nor clear.
			Assert.InRange(Fader.color.a, 0.3f, 0.8f);
			Run.Until(() => Run.Logged("[Audio] play music_match_inprogress"), 300);
			// A press ends the pans.
			int presses = 0;
			// Presses up to twelve times, ten steps apart; the assertions after the loop fail if
			// the monologue never started.
			while (!Phase<IntroTextPhase>().running && presses++ < 12)
			{
				Press(KeyCode.Return);
				Host.Step(10);
			}
			Assert.True(Phase<IntroTextPhase>().running);
			Assert.False(Phase<IntroPhase>().running);

			// The monologue types its line into INTROTEXT after its pan, and plays the voice.
			string line = Localization.GetTranslator("localization").Translate("kilowog_introtext");
			// The line is drawn in quotes and typed out, so the opening quote plus its first three
			// characters show that typing has begun.
			Run.Until(() => Drawn("\"" + line.Substring(0, 3)), 300);
			Assert.True(Run.Logged("voice_kilowog_introtext"));
			// The first press shows the whole line at once, and the second leaves the monologue
			// for the countdown.
			Press(KeyCode.Return);
			Run.Until(() => Drawn("\"" + line + "\""), 30);
			Press(KeyCode.Return);
			Run.Until(() => Phase<CountdownPhase>().running, 30);
			// The horizontal axis was held the whole time, so an unchanged position shows control
			// stayed off.
			Assert.Equal(start, player.position);
			Input.SetAxis("Horizontal", 0);
		}

		[Fact]
		public void A_long_monologue_types_out_to_its_last_word()
		{
			BootStage();
			Translator t = Localization.GetTranslator("localization");
			Run.Until(() => t.Translate("kilowog_introtext") != "kilowog_introtext", 120);
			// Eleven lines: more pages than its height over the box's, as a page holds five whole lines.
			// The table is kept across boots, so the line is put back for the other tests.
			System.Reflection.MethodInfo set = typeof(Translator).GetMethod("Set", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
			string line = t.Translate("kilowog_introtext");
			// Joining 65 nulls with spaces gives 64 spaces, and each becomes "rookie ", so the
			// line is "rookie " 64 times followed by "done.".
			set.Invoke(t, new object[] { "kilowog_introtext", string.Join(" ", new string[65]).Replace(" ", "rookie ") + "done." });
			int frame = 0;
			try
			{
				Run.Until(() =>
				{
					// Return is down only on every twentieth frame (0, 20, 40…), so each press
					// lasts one frame.
					Input.SetKey(KeyCode.Return, frame++ % 20 == 0);
					// Also stopping when the countdown starts ends the wait if the monologue
					// finishes without the word; the assertion below tells the two cases apart.
					return Drawn("done.") || Phase<CountdownPhase>().running;
				}, 1500);
			}
			finally { set.Invoke(t, new object[] { "kilowog_introtext", line }); }
			Input.SetKey(KeyCode.Return, false);
			Assert.True(Drawn("done."));
		}

		[Fact]
		public void A_stage_without_a_HUD_opens_the_result_screen_when_the_match_is_won()
		{
			Run.Boot("_MenuBackground");
			Host.Step();
			LoadingScreen.menuToLoad = Example.Scenes.stages[0];
			Application.LoadLevelAdditive(Example.Scenes.stages[0]);
			Run.Until(() => GameObject.FindWithTag("HUD") != null, 5);
			// The HUD is removed as soon as it appears, before the match starts.
			UnityEngine.Object.Destroy(GameObject.FindWithTag("HUD"));
			ToCombat();
			WinRound();
			// Between the two wins, combat resuming with an opponent at full health marks the
			// second round.
			Run.Until(() => CombatPhase.inProgress && Opponent.GetComponent<CharacterStats>().healthFrac == 1f, 1500);
			WinRound();
			// Time stopping marks the result screen opening, as the next test also shows.
			Run.Until(() => Time.timeScale == 0f, 900);
			Assert.True(Drawn(Localization.GetTranslator("localization").Translate("kilowog_result_title_won")));
		}

		[Fact]
		public void The_countdown_shows_the_HUD_holds_the_fighters_shows_each_text_then_hands_over_control()
		{
			BootStage();
			HUD hud = GameObject.FindWithTag("HUD").GetComponent<HUD>();
			Run.Until(() => hud.enabled, 300);
			Host.Step(2);
			// Before the countdown the HUD is enabled, but its name is still invisible.
			Assert.Equal(0f, hud.playerName.alpha);
			ToCombatStart();
			CountdownPhase countdown = Phase<CountdownPhase>();
			Character player = GameObject.FindWithTag("Player").GetComponent<Character>();
			Assert.False(player.controlAllowed);
			Run.Until(() => countdown.currentText != null, 300);
			Texture2D first = countdown.currentText;
			Assert.False(player.controlAllowed);
			// The player is held while the first text shows; once the text changes, the HUD fades
			// in and shows the same texture.
			Run.Until(() => countdown.currentText != first, 90);
			Host.Step();
			Assert.True(hud.playerName.alpha > 0.9f);
			Assert.Same(countdown.currentText, hud.countdown.texture);
			Run.Until(() => CombatPhase.inProgress, 400);
			Assert.True(player.controlAllowed);
			Assert.True(Opponent.GetComponent<Character>().controlAllowed);
			Assert.True(!countdown.running && Phase<CombatPhase>().running);
		}

		/// <summary>Skips intro and monologue, stopping as the countdown starts.</summary>
		static void ToCombatStart()
		{
			Run.Until(() => Phase<IntroPhase>().running, 120);
			for (int i = 0; i < 40 && !Phase<CountdownPhase>().running; i++)
			{
				Host.Step(20);
				Press(KeyCode.Return);
			}
		}

		[Fact]
		public void Hits_on_the_opponent_score_by_damage_type_scaled_by_XP_and_a_won_round_adds_the_health_left()
		{
			BootStage();
			PlayerSaveData.AddXP(500);
			ToCombat();
			Assert.Equal(0u, Scoring.instance.score);
			Opponent.GetComponent<CharacterCombatController>().DoHarm(10f, DamageType.blunt, 0, true, 0f);
			// Ten blunt damage scores 180 here. With 500 XP the scale is 1.5, so the hit is worth
			// 120 before scaling. Ten bullet damage then adds 45, which is 30 scaled the same way.
			Assert.Equal(180u, Scoring.instance.score);
			Host.Step(10);
			Opponent.GetComponent<CharacterCombatController>().DoHarm(10f, DamageType.bullet, 0, true, 0f);
			Assert.Equal(225u, Scoring.instance.score);
			// A hit on the player scores nothing.
			Host.Step(10);
			GameObject.FindWithTag("Player").GetComponent<CharacterCombatController>().DoHarm(1f, DamageType.blunt, 0, true, 0f);
			Assert.Equal(225u, Scoring.instance.score);

			WinRound();
			uint beforeResult = Scoring.instance.score;
			CharacterStats player = GameObject.FindWithTag("Player").GetComponent<CharacterStats>();
			float health = player.healthFrac;
			// Waiting for the player's health to reach zero lets the drain finish.
			Run.Until(() => player.health <= 0, 600);
			// The drain turns the health left into score, 5000 for a full bar, scaled by 1.5.
			float added = Scoring.instance.score - beforeResult;
			// With health at, say, 0.8, the expected gain is 7500 × 0.8 = 6000, allowed to fall up
			// to 100 below or 200 above.
			Assert.InRange(added, 7500f * health - 100f, 7500f * health + 200f);
			// One won round gives the match 10 XP.
			Assert.Equal(10u, Scoring.instance.xp);
		}

		[Fact]
		public void A_won_round_restarts_the_countdown_with_fresh_fighters_and_a_second_opens_the_result_whose_Skip_returns_to_the_stage_select()
		{
			BootStage();
			ToCombat();
			GameObject first = Opponent;
			WinRound();
			RoundSettings rounds = GameObject.FindWithTag("RoundSettings").GetComponent<RoundSettings>();
			Run.Until(() => rounds.roundNumber == 2 && Phase<CountdownPhase>().running, 900);
			// The opponent is a new object, not the old one revived.
			Assert.NotSame(first, Opponent);
			Assert.Equal(1f, Opponent.GetComponent<CharacterStats>().healthFrac);
			// A won round is not yet counted as a match against this opponent; the count comes
			// only once the match ends below.
			Assert.Equal(0, PlayerSaveData.GetMatchesAgainst("kilowog"));

			Run.Until(() => CombatPhase.inProgress, 900);
			WinRound();
			ResultScreen result = GameObject.FindWithTag("ResultScreen").GetComponent<ResultScreen>();
			Run.Until(() => result.enabled, 900);
			Assert.Equal(1, PlayerSaveData.GetWinsAgainst("kilowog"));
			Assert.Equal(Scoring.instance.xp, PlayerSaveData.totalXp);
			Host.Step(90);
			Assert.Equal(0f, Time.timeScale);
			BlurEffectSubtle blur = Camera.main.GetComponent<BlurEffectSubtle>();
			// After 90 steps the blur is part way, neither off nor full.
			Assert.True(blur.power > 0f && blur.power < 1f);
			Assert.Equal(0f, GameObject.FindWithTag("HUD").GetComponent<HUD>().playerName.alpha);
			// The title's two lines, the stage's name over the outcome, in RESULT_TITLE's two rows.
			Translator t = Localization.GetTranslator("localization");
			// RESULT_TITLE's rows are 40 high starting at y 90, so the first line sits at 90 and
			// the second at 90 + 40 = 130.
			Assert.Contains(GUI.draws, d => d.text == t.Translate("kilowog_levelname") && d.rect == new Rect(200, 90, 400, 40));
			Assert.Contains(GUI.draws, d => d.text == t.Translate("kilowog_result_title_won") && d.rect == new Rect(200, 130, 400, 40));
			Assert.True(Drawn(t.TranslateReplace("score", Scoring.instance.score.ToString())));
			// Two won rounds at 10 XP each give the 20.
			Assert.True(Drawn(t.TranslateReplace("total_xp", "20/1000")));

			Rect skip = Master2D.Rectangle("RESULT_SKIP_BUTTON");
			Example.Game.Click(skip.center.x, skip.center.y, 0);
			Run.Until(() => Application.loadedLevelName == "_LoadingScreen", 120);
			// Leaving the result screen puts time back to normal speed.
			Assert.Equal(1f, Time.timeScale);
			Run.Until(() => GameObject.FindObjectOfType(typeof(LevelSelection)) != null, 900);
			// One music player and one button manager, the menus', are left.
			Assert.Single(GameObject.FindGameObjectsWithTag("Music"));
			Assert.Single(GameObject.FindGameObjectsWithTag("ButtonManager"));
		}

		[Fact]
		public void The_HUD_health_bar_and_score_digits_follow_the_fight()
		{
			BootStage();
			ToCombat();
			HUD hud = GameObject.FindWithTag("HUD").GetComponent<HUD>();
			Material bar = hud.enemyHealthBar.GetComponent<MeshRenderer>().material;
			Host.Step();
			Assert.Equal(1f, bar.GetFloat("_AlphaCut"));
			// There are six digit slots: a score of 0 shows as 0 followed by five blanks, frame 15
			// being the blank.
			Assert.Equal(new[] { 0, 15, 15, 15, 15, 15 }, hud.digits.ConvertAll(Frame).ToArray());
			Opponent.GetComponent<CharacterCombatController>().DoHarm(25f, DamageType.blunt, 0, true, 0f);
			Host.Step(2);
			// The bar's _AlphaCut tracks the opponent's health fraction.
			Assert.Equal(Opponent.GetComponent<CharacterStats>().healthFrac, bar.GetFloat("_AlphaCut"));
			Assert.True(bar.GetFloat("_AlphaCut") < 1f);
			// 120 written left-aligned: 1, 2, 0, then blanks.
			Assert.Equal(new[] { 1, 2, 0, 15, 15, 15 }, hud.digits.ConvertAll(Frame).ToArray());
		}

		[Fact]
		public void Pause_stops_time_dims_the_camera_hides_the_HUD_and_Resume_restarts_it()
		{
			BootStage();
			ToCombat();
			Controls controls = GameObject.FindWithTag("ControlInfo").GetComponent<Controls>();
			HUD hud = GameObject.FindWithTag("HUD").GetComponent<HUD>();
			// Pressed and released like Press, but through the Pause button instead of a key.
			Input.SetButton("Pause", true);
			Host.Step();
			Input.SetButton("Pause", false);
			Host.Step();
			Assert.True(controls.paused);
			Assert.Equal(0f, Time.timeScale);
			Assert.True(GameObject.FindWithTag("CameraSystem").GetComponentInChildren<MonochromeEffect>().enabled);
			Vector3 at = Opponent.transform.position;
			Host.Step(70);
			// With time stopped, the opponent does not move over 70 steps.
			Assert.Equal(at, Opponent.transform.position);
			Assert.Equal(0f, hud.playerName.alpha);
			Translator t = Localization.GetTranslator("localization");
			Assert.True(Drawn(t.Translate("paused")) && Drawn(t.Translate("resume")) && Drawn(t.Translate("main_menu")));
			// The controls grid: a column each inside CONTROLS (100, 170, 600, 200), icons above their labels.
			List<Controls.Control> grid = controls.controls;
			Assert.Equal(6, grid.Count);
			for (int i = 0; i < grid.Count; i++)
			{
				// Column i starts at x = 100 + 100 × i, as six columns share CONTROLS' width of
				// 600. Row 0 at y 170 holds the icons and row 1 at y 270 holds the labels.
				Assert.Contains(GUI.draws, d => d.texture == grid[i].icon.name && d.rect == new Rect(100 + 100 * i, 170, 100, 100));
				Assert.Contains(GUI.draws, d => d.text == t.Translate(grid[i].textID) && d.rect == new Rect(100 + 100 * i, 270, 100, 100));
			}

			Rect resume = Master2D.Rectangle("PAUSE_RESUME_BUTTON");
			Example.Game.Click(resume.center.x, resume.center.y, 0);
			// The click acts at once, with no step needed before the state flips back.
			Assert.False(controls.paused);
			Assert.Equal(1f, Time.timeScale);
			Assert.False(GameObject.FindWithTag("CameraSystem").GetComponentInChildren<MonochromeEffect>().enabled);
			Host.Step(70);
			Assert.True(hud.playerName.alpha > 0.9f);
		}

		[Fact]
		public void Faders_run_in_real_time_so_they_fade_while_paused()
		{
			BootStage();
			ToCombat();
			GameObject.FindWithTag("ControlInfo").GetComponent<Controls>().SetPause(true);
			Assert.Equal(0f, Time.timeScale);
			Fader.FadeOut(0.5f);
			FaderOnGUI.FadeOut(0.5f);
			// Fifteen steps with time stopped land mid fade, showing the fade runs on real time.
			Host.Step(15);
			Assert.InRange(Fader.color.a, 0.2f, 0.8f);
			Run.Until(() => !Fader.fading && !FaderOnGUI.fading, 40);
			Assert.Equal(1f, Fader.color.a);
			Assert.Equal(1f, FaderOnGUI.color.a);
			Host.Step();
			// The GUI fader's draw is 20 wider than the screen.
			Assert.True(GUI.draws.Exists(d => d.rect.width == Screen.width + 20));
			Fader.FadeIn(0.5f);
			Run.Until(() => Fader.color.a == 0f, 40);
		}

		[Fact]
		public void A_phase_that_completes_starts_its_unlocks_stops_its_deactivates_and_one_that_fails_starts_its_failure_path()
		{
			Host.Reset();
			Step a = NewStep("A"), b = NewStep("B"), side = NewStep("Side"), onFail = NewStep("OnFail");
			a.unlocks.Add(b);
			a.deactivates.Add(side);
			b.unlockOnFailure.Add(onFail);
			// Setting the backing fields starts these two phases without their callbacks; the
			// steps that follow run OnActivate once for each.
			a._running = true;
			side._running = true;
			Host.Step(2);
			Assert.Equal(1, a.activated);
			Assert.Equal(1, side.activated);

			// Completing A acts at once: A stops, B starts from its unlocks, and Side stops and
			// receives OnDeactivate.
			a.completed = true;
			Assert.False(a.running);
			Assert.True(b.running);
			Assert.False(side.running);
			Assert.Equal(1, side.deactivated);

			b.failed = true;
			Assert.False(b.running);
			Assert.True(onFail.running);
			// A was not activated again by B's failure.
			Assert.Equal(0, a.activated - 1);

			// Reset reruns Initialize and leaves the phase stopped until something starts it again.
			b.Reset();
			Assert.Equal(2, b.initialized);
			Assert.False(b.completed || b.failed || b.running);
			// Starting B again runs OnActivate a second time.
			b.running = true;
			Assert.Equal(2, b.activated);
		}
	}
}
