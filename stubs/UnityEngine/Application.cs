// Stand-in for the engine: the running player. Scenes come from Host.RegisterScene; the page from externalEvalHandler/externalCallHandler.
using System;
using System.IO;

namespace UnityEngine
{
	public enum RuntimePlatform
	{
		OSXEditor = 0,
		OSXPlayer = 1,
		OSXWebPlayer = 3,
		OSXDashboardPlayer = 4,
		WindowsWebPlayer = 5,
		WindowsEditor = 7
	}

	public static class Application
	{
		/// What the page does with ExternalEval; set by the page stand-in.
		public static Action<string> externalEvalHandler;
		/// What the page does with ExternalCall (function name, arguments); set by the page stand-in.
		public static Action<string, object[]> externalCallHandler;

		public static bool isEditor { get { return false; } }
		public static RuntimePlatform platform { get { return RuntimePlatform.WindowsWebPlayer; } }

		public static int loadedLevel { get; internal set; }
		public static string loadedLevelName { get; internal set; }

		/// The player file's address: under GAME_WEB_ROOT, else under the repository's web folder.
		public static string absoluteURL
		{
			get
			{
				string root = Environment.GetEnvironmentVariable("GAME_WEB_ROOT");
				if (string.IsNullOrEmpty(root)) root = "file://" + FindWebFolder();
				return root.TrimEnd('/') + "/game.unity3d";
			}
		}

		static string FindWebFolder()
		{
			for (DirectoryInfo d = new DirectoryInfo(AppContext.BaseDirectory); d != null; d = d.Parent)
			{
				string web = Path.Combine(d.FullName, "web");
				if (Directory.Exists(web)) return web;
			}
			return Path.Combine(Directory.GetCurrentDirectory(), "web");
		}

		/// Destroys everything not kept with DontDestroyOnLoad and builds the scene, at the end of the frame.
		public static void LoadLevel(int index) { Host.RequestLoad(index, false); }
		public static void LoadLevel(string name) { Host.RequestLoad(Host.SceneIndex(name, true), false); }

		public static void LoadLevelAdditive(string name) { Host.RequestLoad(Host.SceneIndex(name, true), true); }

		/// The player streams the registered scenes in build order from startup, each taking GAME_STREAM_SECONDS of
		/// real time (unset or 0: everything is there at once); scene i is there at i times that.
		public static bool CanStreamedLevelBeLoaded(string name) { return GetStreamProgressForLevel(name) >= 1f; }
		public static float GetStreamProgressForLevel(string name) { return GetStreamProgressForLevel(Host.SceneIndex(name, false)); }
		public static float GetStreamProgressForLevel(int index)
		{
			if (index < 0 || index >= Host.SceneCount) return 0f;
			float seconds;
			if (!float.TryParse(System.Environment.GetEnvironmentVariable("GAME_STREAM_SECONDS"), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out seconds) || seconds <= 0f) return 1f;
			return Mathf.Clamp01(Time.realtimeSinceStartup / seconds - (index - 1));
		}

		/// Runs script in the page.
		public static void ExternalEval(string script)
		{
			if (externalEvalHandler == null) Debug.Log("ExternalEval without a page: " + script);
			else externalEvalHandler(script);
		}

		/// Calls a function of the page.
		public static void ExternalCall(string functionName, params object[] args)
		{
			if (externalCallHandler == null) Debug.Log("ExternalCall without a page: " + functionName);
			else externalCallHandler(functionName, args);
		}
	}
}
