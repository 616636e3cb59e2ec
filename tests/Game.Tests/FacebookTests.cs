/*
 * Runs the Facebook session against the simulated page and server. Each test boots _Init with the
 * signed-in user set through the GAME_FB_USER environment variable and waits for the page script
 * and the logout button. It then checks logins, logouts, posts, saves and the leaderboard.
 * Coroutines returned by Facebook calls are waited on by chaining a flag-setting coroutine after
 * them, and results are read from the host log and the recorded GUI draws.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using WebHost;
using Xunit;

namespace Game.Tests
{
	/// <summary>The Facebook session through the page, saves on the server, the leaderboard.</summary>
	public class FacebookTests
	{
		/// <summary>
		/// An id and a display name joined by a colon: the login dialog log shows 1001, and the
		/// session user's name is Test Player.
		/// </summary>
		const string testUser = "1001:Test Player";

		/// <summary>
		/// Counts the callbacks so a test can check that each was raised exactly once.
		/// </summary>
		class Listener : IFBListener
		{
			public int logins, logouts;
			public void OnLogin() { logins++; }
			public void OnLogout() { logouts++; }
		}

		/// <summary>
		/// Boots _Init with the named signed-in user (null for none), runs
		/// before ahead of the first frame, then runs the initializers and the main menu's status
		/// check. The user setting is restored after the test.
		/// </summary>
		static void WithUser(string user, Action test, Action before = null)
		{
			// Keeps the previous value so the finally block restores it even when the test throws.
			string old = System.Environment.GetEnvironmentVariable("GAME_FB_USER");
			System.Environment.SetEnvironmentVariable("GAME_FB_USER", user);
			try
			{
				// SignIn.Reset runs here and again in finally, so each test starts and ends with
				// fresh sign-in state.
				SignIn.Reset();
				Run.Boot("_Init");
				// Adds a blank 32x32 default_user_pic when the host has none.
				if (!Host.resources.ContainsKey("default_user_pic")) Host.resources["default_user_pic"] = new Texture2D(32, 32) { name = "default_user_pic" };
				// Runs before LevelInitialization, so a test can subscribe listeners or seed
				// server data before the status check.
				if (before != null) before();
				LevelInitialization.WaitUntilReady();
				// Either line means the page script ran, in this boot or in an earlier one.
				Run.Until(() => Run.Logged("[JS] - Execution of 'JS/facebook.js' finished.") || Run.Logged("[JS] - script 'JS/facebook.js' already executed."));
				Run.Until(() => UnityEngine.Object.FindObjectOfType(typeof(LogoutButton)) != null);
				Host.Step(10);
				test();
			}
			finally
			{
				System.Environment.SetEnvironmentVariable("GAME_FB_USER", old);
				SignIn.Reset();
			}
		}

		/// <summary>Runs frames until the coroutine has ended.</summary>
		static void Wait(Coroutine c)
		{
			// Fails after 60 frames if the coroutine has not ended.
			bool done = false;
			Coroutines.Run(After(c, () => done = true));
			Run.Until(() => done, 60);
		}

		static IEnumerator After(Coroutine c, Action then)
		{
			// Yielding a Coroutine resumes only after it has finished, then runs the action.
			yield return c;
			then();
		}

		static void Upload(int score, int level)
		{
			// Clears old success lines first, so the assert sees only this upload's line.
			Host.log.RemoveAll(l => l.Contains("[FB] - Uploading succeeded"));
			Wait(Facebook.Upload(score, level, EncryptedPrefs.GetData()));
			Assert.True(Run.Logged("[FB] - Uploading succeeded"));
		}

		[Fact]
		public void The_main_menu_status_check_finds_the_session_and_its_prefs()
		{
			Listener l = new Listener();
			WithUser(testUser, () =>
			{
				Assert.True(Facebook.loggedIn);
				Assert.Equal("Test Player", Facebook.user.name);
				Assert.True(Run.Logged("[FB] - Found an active Facebook session."));
				Assert.True(Run.Logged("[FB] - Setting new prefs."));
				Assert.Equal(42, EncryptedPrefs.GetInt("xp"));
				// One login callback, from a listener that subscribed before the boot's status
				// check.
				Assert.Equal(1, l.logins);
			}, () =>
			{
				// The server holds the player's progress from an earlier save.
				Facebook.Subscribe(l);
				// Saves xp 42 to the server under 1001 and then zeroes it locally, so reading 42
				// later shows the prefs came from the server.
				EncryptedPrefs.Set("xp", 42);
				new SaveRequest(50, 1, "1001", EncryptedPrefs.GetData()).Start();
				EncryptedPrefs.Set("xp", 0);
			});
		}

		[Fact]
		public void Logout_and_login_tell_the_listeners_and_a_cancelled_login_stays_out()
		{
			WithUser(testUser, () =>
			{
				Listener l = new Listener();
				Facebook.Subscribe(l);
				Assert.True(Facebook.loggedIn);
				Wait(Facebook.Logout());
				Assert.False(Facebook.loggedIn);
				Assert.Equal(1, l.logouts);
				Assert.True(Run.Logged("[FB] - Loggged out"));

				Wait(Facebook.Login());
				// With a user set, the simulated dialog connects; with none, it cancels and the
				// session stays logged out.
				Assert.True(Run.Logged("[SignIn] - Login dialog 'Log in to Facebook' [Connect] [Cancel]: Connect as 1001"));
				Assert.True(Facebook.loggedIn);
				// logins is 1 because this listener counts only the callbacks after it subscribed
				// at the start of this block.
				Assert.Equal(1, l.logins);
			});
			WithUser(null, () =>
			{
				Assert.False(Facebook.loggedIn);
				Wait(Facebook.Login());
				Assert.True(Run.Logged("[SignIn] - Login dialog 'Log in to Facebook' [Connect] [Cancel]: Cancel"));
				Assert.False(Facebook.loggedIn);
			});
		}

		[Fact]
		public void The_logout_button_works_on_a_menu_built_after_the_login_and_fades_its_icon_out()
		{
			WithUser(testUser, () =>
			{
				Rect r = Master2D.Rectangle("LOGOUT_BUTTON");
				Func<LogoutButton> button = () => (LogoutButton)UnityEngine.Object.FindObjectOfType(typeof(LogoutButton));
				// Waits until the button is enabled before keeping a reference to it.
				Run.Until(() => !button().disabled, 60);
				LogoutButton first = button();

				// The stage select's menu background builds a new button, after the login.
				Example.Game.Click(590, 410, 0);
				Run.Until(() => GUI.draws.Any(d => d.text == "Choose Your Opponent"), 900);
				// A new LogoutButton replaces the first; its icon must take the LOGOUT_BUTTON
				// rect, start fully visible and have a button drawn over it.
				Assert.NotSame(first, button());
				GUIVisual icon = button().hideOnDisable[0].GetComponent<GUIVisual>();
				Assert.Equal(r, icon.rect);
				Assert.Equal(1f, icon.alpha);
				Assert.Contains(GUI.draws, d => d.kind == "Button" && d.rect == r);

				// The first click disables the button at once and fades the icon to 0 while
				// logging out; the second click must not start a second logout.
				Example.Game.Click(r.center.x, r.center.y, 0);
				Assert.True(button().disabled);
				Run.Until(() => icon.alpha == 0f, 60);
				Assert.False(Facebook.loggedIn);
				Assert.True(Run.Logged("[SignIn] - Logged out"));
				Example.Game.Click(r.center.x, r.center.y, 0);
				Assert.Single(Host.log.FindAll(x => x.Contains("[FB] - Starting logout")));
			});
		}

		[Fact]
		public void Post_sets_its_result_from_the_page()
		{
			WithUser(testUser, () =>
			{
				Wait(Facebook.Post(777, 2));
				Assert.Equal(Facebook.PostResult.SUCCESS, Facebook.postResult);

				// The page's session ended without the game knowing.
				SignIn.Logout();
				// Posting after the page's logout reports NO_SESSION.
				Wait(Facebook.Post(778, 2));
				Assert.Equal(Facebook.PostResult.NO_SESSION, Facebook.postResult);
			});
		}

		[Fact]
		public void The_loading_screen_leaderboard_lists_an_uploaded_score_above_a_lower_one()
		{
			WithUser(testUser, () =>
			{
				int level = LevelSelection.lastLevelId;
				// Two uploads for the same level, 120 and then 450, give two rows for the same
				// user.
				Upload(120, level);
				Upload(450, level);

				Application.LoadLevel("_LoadingLevelScreen");
				Run.Until(() => GUI.draws.Any(d => d.text == "Leaderboard"), 120);
				Run.Until(() => GUI.draws.Any(d => d.text == "450"), 60);

				List<GUIDraw> rows = GUI.draws;
				GUIDraw high = rows.First(d => d.text == "450");
				GUIDraw low = rows.First(d => d.text == "120");
				// GUI y grows downward, so 450 sits above 120, with ranks 01 and 02 on those same
				// rows.
				Assert.True(high.rect.y < low.rect.y);
				Assert.Contains(rows, d => d.text == "01" && d.rect.y == high.rect.y);
				Assert.Contains(rows, d => d.text == "02" && d.rect.y == low.rect.y);
				Assert.Equal(2, rows.Count(d => d.text == "Test Player"));
				// Counts profile pictures by the LEADERBOARD_PICTURE width, and dumps every draw
				// if the count is not 2.
				Assert.True(2 == rows.Count(d => d.kind == "DrawTexture" && d.rect.width == Master2D.Rectangle("LEADERBOARD_PICTURE").width), string.Join("\n", rows));
			});
		}

		[Fact]
		public void Without_scores_the_leaderboard_shows_its_no_scores_text_and_posting_does_nothing()
		{
			WithUser(null, () =>
			{
				Application.LoadLevel("_LoadingLevelScreen");
				// With no user, the leaderboard shows its no-scores text, and the Post that
				// follows logs no SignIn line.
				Run.Until(() => GUI.draws.Any(d => d.text == "No scores yet"), 180);
				Wait(Facebook.Post(5, 1));
				Assert.False(Run.Logged("[SignIn] -"));
			});
		}

		[Fact]
		public void Without_the_server_an_upload_logs_no_success()
		{
			WithUser(testUser, () =>
			{
				// With the server stopped, the save call logs an error and no success line.
				WebServer.Stop();
				Wait(Facebook.Upload(99, 1, EncryptedPrefs.GetData()));
				Assert.True(Run.Logged("[Server] - Error calling 'server/save'"));
				Assert.False(Run.Logged("[FB] - Uploading succeeded"));
			});
		}

		[Fact]
		public void Nothing_happens_when_the_facebook_setting_is_off()
		{
			WithUser(null, () =>
			{
				// The user and a fresh sign-in are set after the boot, so a session exists to
				// find, yet with setting_facebook at 0 the status check and the login log nothing.
				System.Environment.SetEnvironmentVariable("GAME_FB_USER", testUser);
				SignIn.Reset();
				PageTests.Setting("setting_facebook", "0");
				try
				{
					Wait(Facebook.CheckStatus(true));
					Wait(Facebook.Login());
					Assert.False(Facebook.loggedIn);
					Assert.False(Run.Logged("[SignIn] -"));
					Assert.False(Run.Logged("[FB] -"));
				}
				finally
				{
					// Restores the setting even when an assert fails.
					PageTests.Setting("setting_facebook", "1");
				}
			});
		}
	}
}
