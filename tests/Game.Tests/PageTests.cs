/*
 * Boots the _Init scene and checks its page helpers. These are the parameters passed in
 * GAME_PAGE_PARAMS, page scripts run by JavascriptInitializer, named scripts cached by
 * ExternalJavascript, and images from ExternalImages. BootInit waits until initialization has run
 * and the script cache holds fb_post, so later steps can rely on both. Setting and Script build
 * the conditions a test needs, and results are read from log lines and the finished and progress
 * fields.
 */
using System;
using System.Reflection;
using ApplicationUtils;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>The hosting page and the web root: parameters, page scripts, cached scripts, images.</summary>
	public class PageTests
	{
		/// <summary>Boots _Init and runs its initializers (settings, layout, Facebook script, script cache).</summary>
		internal static void BootInit()
		{
			Run.Boot("_Init");
			LevelInitialization.WaitUntilReady();
			// Either message counts, since a second boot finds the script already run.
			Run.Until(() => Run.Logged("[JS] - Execution of 'JS/facebook.js' finished.") || Run.Logged("[JS] - script 'JS/facebook.js' already executed."));
			Run.Until(() => ExternalJavascript.GetScript("fb_post") != null);
		}

		/// <summary>Sets a value of the loaded localization table (as a changed web/localization would give).</summary>
		internal static void Setting(string key, string value)
		{
			Translator t = Localization.GetTranslator("localization");
			// Set is private, so it is reached by reflection.
			typeof(Translator).GetMethod("Set", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(t, new object[] { key, value });
		}

		static JavascriptInitializer Script(string path, params string[] requires)
		{
			JavascriptInitializer js = new GameObject("TestScriptJS").AddComponent<JavascriptInitializer>();
			js.path = path;
			// Turned off so the path runs even if it was run before.
			js.singleExecution = false;
			js.requiresSettings = requires;
			return js;
		}

		[Fact]
		public void Setup_waits_for_the_page_parameters_then_boots_on()
		{
			string old = System.Environment.GetEnvironmentVariable("GAME_PAGE_PARAMS");
			// This is a query string, and the + in the player value decodes to a space.
			System.Environment.SetEnvironmentVariable("GAME_PAGE_PARAMS", "lang=fr&player=Test+Player");
			try
			{
				Run.Boot();
				Assert.Equal("Setup", Application.loadedLevelName);
				Run.Until(() => Run.Logged("LOAD LEVEL 2"));

				// A getter asks the page once and keeps its answer (Support's has done its job).
				GameObject answered = GameObject.Find("ParameterGetter");
				// Destroy takes effect at the end of the frame, hence the step before a new getter
				// is made.
				if (answered != null) UnityEngine.Object.Destroy(answered);
				Host.Step();
				ParameterGetter getter = ParameterGetter.Create();
				getter.WaitForParameters();
				Run.Until(() => getter.parameters.Count == 2, 5);
				Assert.Equal("fr", getter.parameters["lang"]);
				Assert.Equal("Test Player", getter.parameters["player"]);
				// A name that was not passed gives the supplied default.
				Assert.Equal("none", Support.GetParameter("nothing", "none"));
			}
			finally
			{
				System.Environment.SetEnvironmentVariable("GAME_PAGE_PARAMS", old);
			}
		}

		[Fact]
		public void A_page_script_is_skipped_while_its_required_setting_is_off()
		{
			BootInit();
			Setting("setting_facebook", "0");
			try
			{
				JavascriptInitializer js = Script("JS/fb_status.js", "setting_facebook");
				js.StartCoroutine(js.Initialize());
				// With its setting off, the script finishes at once, without a step.
				Assert.True(js.finished);
				Assert.True(Run.Logged("[JS] - Required setting 'setting_facebook' was disabled.\nSkipping loading procedure for 'JS/fb_status.js'."));
			}
			finally
			{
				// Put back so later tests see the setting on.
				Setting("setting_facebook", "1");
			}
		}

		[Fact]
		public void A_missing_script_logs_the_download_error()
		{
			BootInit();
			JavascriptInitializer js = Script("JS/no_such_script.js");
			js.StartCoroutine(js.Initialize());
			Run.Until(() => Run.Logged("[JS] - Error downloading from 'JS/no_such_script.js'"), 10);
			// A failed download leaves the initializer unfinished.
			Assert.False(js.finished);
		}

		[Fact]
		public void Named_scripts_are_cached_and_an_unknown_id_gives_null()
		{
			BootInit();
			ExternalJavascript scripts = new GameObject("TestScripts").AddComponent<ExternalJavascript>();
			scripts.scriptsToLoad.Add(new ExternalJavascript.Script { identifier = "test_logout", path = "JS/fb_logout.js" });
			scripts.StartCoroutine(scripts.Initialize());
			Run.Until(() => scripts.finished, 10);
			Assert.Equal(1f, scripts.progress);
			Assert.True(Run.Logged("Script loaded from 'JS/fb_logout.js'."));
			Assert.Contains("FB_Logout(/*callback*/);", ExternalJavascript.GetScript("test_logout"));
			// fb_status is in the cache without being listed here.
			Assert.Contains("FB_GetStatus(/*callback*/);", ExternalJavascript.GetScript("fb_status"));

			Assert.Null(ExternalJavascript.GetScript("never_loaded"));
			Assert.True(Run.Logged("Script 'never_loaded' not loaded."));
		}

		[Fact]
		public void A_second_script_list_started_during_a_load_is_loaded_too()
		{
			BootInit();
			ExternalJavascript first = new GameObject("TestScriptsA").AddComponent<ExternalJavascript>();
			first.scriptsToLoad.Add(new ExternalJavascript.Script { identifier = "test_login", path = "JS/fb_login.js" });
			ExternalJavascript second = new GameObject("TestScriptsB").AddComponent<ExternalJavascript>();
			second.scriptsToLoad.Add(new ExternalJavascript.Script { identifier = "test_post", path = "JS/fb_post.js" });
			first.StartCoroutine(first.Initialize());
			// Both lists start in the same frame, so the second starts while the first is still
			// loading.
			second.StartCoroutine(second.Initialize());
			Run.Until(() => ExternalJavascript.GetScript("test_post") != null, 30);
			Assert.Contains("FB_Post(/*callback*/", ExternalJavascript.GetScript("test_post"));
		}

		[Fact]
		public void A_page_script_cached_by_an_earlier_boot_reports_half_progress_until_it_runs()
		{
			BootInit();
			// The second boot finds the script cached, which counts as half done until it runs.
			Run.Boot("_Init");
			JavascriptInitializer js = GameObject.Find("FacebookJS").GetComponent<JavascriptInitializer>();
			Assert.Equal(0.5f, js.progress);
			LevelInitialization.WaitUntilReady();
			Run.Until(() => js.finished);
			Assert.Equal(1f, js.progress);
		}

		[Fact]
		public void External_images_come_from_the_web_root()
		{
			BootInit();
			// The menus ask for "logo"; "user" (the profile placeholder) is asked by this test only.
			Texture2D image = ExternalImages.GetImage("user");
			// The same name returns the same texture object, handed back before its download
			// finishes.
			Assert.Same(image, ExternalImages.GetImage("user"));
			// The texture takes the image's 50 by 50 size once loaded.
			Run.Until(() => image.width == 50 && image.height == 50, 10);

			ExternalImages.GetImage("no_such_image");
			// The error names the full address: the absolute address, then images/, then the name
			// and .png.
			Run.Until(() => Run.Logged("Error loading image from '" + Support.absoluteAddress + "images/no_such_image.png'."), 10);
		}
	}
}
