/*
 * Runs the menus through clicks and keys. ToMainMenu boots with a chosen scene-streaming speed and
 * waits for the Play label, and ToStageSelect clicks on to the opponent choice. Tests then check
 * the recorded draws, the audio log, the loaded level names and the save data. Clicks aim at
 * rectangle centres taken from the layout. The last test starts the example as a separate process
 * twice on one prefs file, so what the first run writes is read back by the second.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>The menus, loading screens, stage select, sound, option buttons and saved progress.</summary>
	public class MenuTests
	{
		static bool Drawn(string kind, Rect r, string texture = null)
		{
			return GUI.draws.Any(d => d.kind == kind && d.rect == r && (texture == null || d.texture == texture));
		}

		static bool Label(string text)
		{
			return GUI.draws.Any(d => d.kind == "Label" && d.text == text);
		}

		/// <summary>Boots with no save data, the scenes streaming at the given seconds each (null: at once), up to the drawn main menu.</summary>
		static void ToMainMenu(string streamSeconds = null)
		{
			// Set before booting so the streaming speed applies from the start; a null value
			// removes the variable.
			System.Environment.SetEnvironmentVariable("GAME_STREAM_SECONDS", streamSeconds);
			Run.Boot();
			GUI.draws.Clear();
			EncryptedPrefs.SetData(string.Empty);
			Run.Until(() => Label("Play"), 900);
		}

		/// <summary>From the main menu, Play through the loading screen to the drawn stage select.</summary>
		static void ToStageSelect()
		{
			// This is the centre of PLAY_BUTTON (480, 380, 220, 60): 480 + 110 = 590 and 380 + 30
			// = 410.
			Example.Game.Click(590, 410, 0);
			Run.Until(() => Application.loadedLevelName == "_LoadingScreen");
			Run.Until(() => Label("Choose Your Opponent"), 900);
		}

		[Fact]
		public void Clicks_go_from_the_main_menu_through_the_loading_screen_to_a_stage_loading_screen_and_back()
		{
			try
			{
				// One second per scene slows the load enough for its progress to be drawn; the
				// finally below clears the setting for the other tests.
				ToMainMenu("1");
				Assert.True(Drawn("DrawTexture", new Rect(480, 380, 220, 60), "button_normal"));
				Example.Game.Click(590, 410, 0);
				Run.Until(() => Application.loadedLevelName == "_LoadingScreen");
				// The scenes still stream: the loading text and bar show the progress.
				Run.Until(() => Drawn("Label", new Rect(450, 400, 300, 40)) && GUI.draws.Any(d => d.texture == "loadingbar_fill" && d.rect.width < 360));
				Run.Until(() => Label("Choose Your Opponent"), 900);
				// Nobody is logged in: no logout button.
				Assert.False(Drawn("Button", Master2D.Rectangle("LOGOUT_BUTTON")));
				Example.Game.Click(160, 270, 0);
				Run.Until(() => Application.loadedLevelName == "_LoadingLevelScreen");
				Assert.Equal(Example.Scenes.stages[0], LoadingScreen.menuToLoad);
				Assert.Equal(1, LevelSelection.lastLevelId);
				Run.Until(() => Drawn("DrawTexture", new Rect(420, 80, 340, 360)) && Label("Play") && Label("Back"));
				Example.Game.Click(140, 505, 0);
				Run.Until(() => UnityEngine.Object.FindObjectOfType(typeof(LevelSelection)) != null && Label("Choose Your Opponent"), 900);
				// After going back from the stage's loading screen, no loading screen is left.
				Assert.Null(UnityEngine.Object.FindObjectOfType(typeof(LoadingScreen)));
			}
			finally { System.Environment.SetEnvironmentVariable("GAME_STREAM_SECONDS", null); }
		}

		[Fact]
		public void A_locked_stage_ignores_clicks_until_the_save_data_has_a_win_against_its_opponent()
		{
			ToMainMenu();
			ToStageSelect();
			Run.Until(() => Drawn("DrawTexture", new Rect(370, 240, 60, 60), "lock"));
			// Clicks the centre of the locked stage at (370, 240, 60, 60); the click is ignored,
			// so the level stays loaded.
			Example.Game.Click(400, 270, 0);
			Host.Step(60);
			Assert.Equal("_LoadingScreen", Application.loadedLevelName);
			Assert.NotNull(UnityEngine.Object.FindObjectOfType(typeof(LevelSelection)));
			Assert.Equal(0, PlayerSaveData.GetWinsAgainst("kilowog"));

			// A recorded win against that opponent unlocks the stage at 370, while the one at 610
			// stays locked.
			PlayerSaveData.SetMatchResultAgainst("kilowog", true, 10);
			Host.Step();
			Assert.False(Drawn("DrawTexture", new Rect(370, 240, 60, 60), "lock"));
			Assert.True(Drawn("DrawTexture", new Rect(610, 240, 60, 60), "lock"));
			Example.Game.Click(400, 270, 0);
			Run.Until(() => Application.loadedLevelName == "_LoadingLevelScreen");
			Assert.Equal(Example.Scenes.stages[1], LoadingScreen.menuToLoad);
			Assert.Equal(2, LevelSelection.lastLevelId);
		}

		[Fact]
		public void Buttons_hover_and_click_with_the_mouse_and_the_keyboard_with_their_sounds()
		{
			ToMainMenu();
			ButtonManager manager = GameObject.FindWithTag("ButtonManager").GetComponent<ButtonManager>();
			Example.Game.Mouse(590, 410);
			Host.Step();
			Assert.True(manager.IsSelected("PLAY_BUTTON"));
			Assert.True(Run.Logged("[Audio] play sfx_mouseover"));
			Example.Game.Mouse(100, 100);
			Host.Step();
			Assert.False(manager.IsSelected("PLAY_BUTTON"));
			// With the mouse moved away, a down-arrow press selects PLAY_BUTTON again, with no
			// click sound.
			Input.SetKey(KeyCode.DownArrow, true);
			Host.Step();
			Input.SetKey(KeyCode.DownArrow, false);
			Host.Step();
			Assert.True(manager.IsSelected("PLAY_BUTTON"));
			Assert.False(Run.Logged("[Audio] play sfx_mouseclick"));
			Input.SetKey(KeyCode.Return, true);
			Host.Step();
			Input.SetKey(KeyCode.Return, false);
			// Return clicks the selected button, with its sound, on the frame the key is down.
			Assert.True(Run.Logged("[Audio] play sfx_mouseclick"));
			Run.Until(() => Application.loadedLevelName == "_LoadingScreen");
		}

		[Fact]
		public void Sounds_and_music_start_by_name_on_their_channels()
		{
			ToMainMenu();
			Assert.True(Run.Logged("[Audio] play music_glmainmenu (loop)"));
			// The log names a clip by channel and name, while GetClip takes the bare name and
			// reports the clip's channel.
			Assert.Equal("music", ((ChannelData)ManagedAudio.GetClip("glmainmenu").channel).name);
			Assert.Equal("sfx", ((ChannelData)ManagedAudio.GetClip("mouseclick").channel).name);
			Assert.Null(ManagedAudio.GetClip("no_such_sound"));
			Music music = GameObject.FindWithTag("Music").GetComponent<Music>();
			music.CrossFadeMusic("music_match_inprogress", 0.5f, 0.5f);
			Assert.True(Run.Logged("[Audio] play music_match_inprogress (loop)"));
			Host.Step(60);
			AudioSource[] sources = music.GetComponentsInChildren<AudioSource>();
			// After 60 steps the cross-fade has left a single source, playing the new track.
			Assert.Single(sources);
			Assert.Equal("music_match_inprogress", sources[0].clip.name);
			Assert.True(sources[0].isPlaying);
		}

		[Fact]
		public void Option_buttons_toggle_fullscreen_and_music_and_help_skips_clicks_while_disabled()
		{
			ToMainMenu();
			Assert.False(Screen.fullScreen);
			try
			{
				// Clicks the centre of the fullscreen button at (700, 550, 40, 40).
				Example.Game.Click(720, 570, 0);
				Assert.True(Screen.fullScreen);
				Assert.Equal(Screen.currentResolution.width, Screen.width);
				Host.Step();
				Assert.True(Drawn("DrawTexture", new Rect(700, 550, 40, 40), "fullscreen_on"));
				Example.Game.Click(720, 570, 0);
				Assert.False(Screen.fullScreen);
			}
			finally { Screen.SetResolution(800, 600, false); }

			Assert.True(GameObject.Find("HelpButton").GetComponent<HelpButton>().disabled);
			// Clicking the disabled help button must log no error.
			Example.Game.Click(770, 570, 0);
			Assert.False(Host.log.Any(l => l.StartsWith("Error")), string.Join("\n", Host.log));

			float before = Channels.GetVolumeForChannel("music");
			Input.SetKey(KeyCode.O, true);
			Host.Step();
			Input.SetKey(KeyCode.O, false);
			Host.Step();
			Assert.NotEqual(before, Channels.GetVolumeForChannel("music"));
			// A second O press toggles the volume back.
			Input.SetKey(KeyCode.O, true);
			Host.Step();
			Input.SetKey(KeyCode.O, false);
			Assert.Equal(before, Channels.GetVolumeForChannel("music"));
		}

		/// <summary>Runs the example as its own process on the given prefs file, feeding it the commands.</summary>
		static string RunExample(string prefs, string commands)
		{
			ProcessStartInfo info = new ProcessStartInfo(Path.Combine(AppContext.BaseDirectory, "Example.dll"));
			info.FileName = "dotnet";
			// The quotes keep a path with spaces in it as one argument.
			info.Arguments = "\"" + Path.Combine(AppContext.BaseDirectory, "Example.dll") + "\"";
			info.RedirectStandardInput = true;
			info.RedirectStandardOutput = true;
			info.UseShellExecute = false;
			info.Environment["GAME_PREFS_FILE"] = prefs;
			info.Environment["GAME_SERVER_PORT"] = "off";
			// A null value removes the variable, so the child process loads its scenes at once.
			info.Environment["GAME_STREAM_SECONDS"] = null;
			using (Process p = Process.Start(info))
			{
				p.StandardInput.Write(commands);
				p.StandardInput.Close();
				// Output is read to its end before waiting, so a child that writes more than the
				// pipe holds cannot leave both processes blocked.
				string output = p.StandardOutput.ReadToEnd();
				p.WaitForExit();
				return output;
			}
		}

		[Fact]
		public void A_feedback_panel_closed_into_a_follow_up_message_shows_it()
		{
			Run.Boot(Example.Scenes.stages[0]);
			Run.UntilInitialized();
			Rect button = Master2D.Rectangle("FEEDBACK_BUTTON");
			FeedbackPanel panel = GameObject.FindWithTag("ResultScreen").GetComponent<FeedbackPanel>();
			// The callback runs when the first panel closes and shows a second one, so the panel
			// stays enabled.
			panel.Show("First", "Next", panel.defaultTextStyle, () => panel.Show("Second", "Close"));
			Run.Until(() => Label("First"), 60);
			Example.Game.Click(button.center.x, button.center.y, 0);
			Host.Step();
			Assert.True(panel.enabled);
			Assert.True(Label("Second"));
		}

		[Fact]
		public void The_audio_buttons_mode_survives_a_restart()
		{
			// A fresh temp name for each run keeps earlier runs' prefs out.
			string prefs = Path.Combine(Path.GetTempPath(), "menu_tests_" + Guid.NewGuid().ToString("N") + ".prefs");
			try
			{
				// The first run shows the audio button on; after the click it shows it off, with
				// the hover look because the pointer is still over it.
				string first = RunExample(prefs, "run 200\ndraws\nclick 670 570\nrun 2\ndraws\nquit\n");
				Assert.Contains("DrawTexture (650, 550, 40, 40) [audio_on", first);
				Assert.Contains("DrawTexture (650, 550, 40, 40) [audio_off_hover]", first);
				string second = RunExample(prefs, "run 200\ndraws\nquit\n");
				// The second run starts with audio off, read back from the same prefs file.
				Assert.Contains("DrawTexture (650, 550, 40, 40) [audio_off]", second);
			}
			finally { File.Delete(prefs); }
		}
	}
}
