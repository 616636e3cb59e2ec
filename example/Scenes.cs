using System;
using System.Collections.Generic;
using UnityEngine;

namespace Example
{
	/// <summary>
	/// The scenes in build order, each composed in code as the editor's scene would hold it.
	/// </summary>
	public static partial class Scenes
	{
		/// <summary>The stages that the stage select names, in build order after the menus.</summary>
		public static readonly string[] stages =
		{
			"Stage01 - PlanetOA - Kilowog",
			"Stage02 - PlanetOA - Sinestro",
			"Stage03 - Hangar - Dr Hammondv2",
		};

		public static void Register()
		{
			Host.RegisterScene("Setup", Setup);
			Host.RegisterScene("_Init", Init);
			Host.RegisterScene("_MainMenu", MainMenu);
			Host.RegisterScene("_MenuBackground", MenuBackground);
			Host.RegisterScene("_LoadingScreen", LoadingScreen);
			Host.RegisterScene("_LevelSelection", LevelSelection);
			Host.RegisterScene("_LoadingLevelScreen", LoadingLevelScreen);
			for (int i = 0; i < stages.Length; i++)
			{
				int stage = i;
				Host.RegisterScene(stages[i], () => Stage(stage));
			}
			Host.RegisterScene("GUIEditor", Editor);
		}

		/// <summary>Build index 0: waits for the page's parameters, then loads _Init.</summary>
		static void Setup()
		{
			new GameObject("Setup").AddComponent<Setup>();
		}

		/// <summary>The initializers and the music player, kept across loads; InitScript boots the next scene.</summary>
		static void Init()
		{
			GameObject init = new GameObject("_Init");
			init.tag = "_Init";
			init.AddComponent<DontDestroy>();
			GameObject cam = Child(init, "Init Camera");
			cam.AddComponent<Camera>();

			Child(init, "ExternalSettings").AddComponent<ExternalSettings>().translatorSubject = "localization";

			GameObject gui = Child(init, "GUIFileLoader");
			gui.tag = "GUIFileLoader";
			gui.AddComponent<GUIFileLoader>().defaultGUIFile = Game.Text("gui_layout.txt");

			JavascriptInitializer fb = Child(init, "FacebookJS").AddComponent<JavascriptInitializer>();
			fb.path = "JS/facebook.js";
			fb.requiresSettings = new[] { "setting_facebook" };

			ExternalJavascript scripts = Child(init, "ExternalJavascript").AddComponent<ExternalJavascript>();
			foreach (string id in new[] { "fb_status", "fb_login", "fb_logout", "fb_post" })
				scripts.scriptsToLoad.Add(new ExternalJavascript.Script { identifier = id, path = "JS/" + id + ".js" });

			Sounds(Child(init, "ManagedAudio"));
			Child(init, "Music").AddComponent<Music>().tag = "Music";

			init.AddComponent<InitScript>().cam = cam;
		}

		/// <summary>A new object under the parent.</summary>
		public static GameObject Child(GameObject parent, string name)
		{
			GameObject go = new GameObject(name);
			go.transform.parent = parent.transform;
			return go;
		}
	}
}
