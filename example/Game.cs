using System;
using System.IO;
using System.Text;
using UnityEngine;
using WebHost;

namespace Example
{
	/// <summary>
	/// What the engine and the page do before the game's own code runs: the scenes in build order,
	/// the page, the game's server, then scene 0.
	/// </summary>
	public static class Game
	{
		/// <summary>The repository's root (the folder holding web/ and assets/).</summary>
		public static readonly string root = FindRoot();

		/// <summary>
		/// Registers every scene, installs the page, starts the server (unless GAME_SERVER_PORT is
		/// "off") and loads scene 0, or the scene named.
		/// </summary>
		public static void Boot(string firstScene = null)
		{
			Page.Install();
			if (System.Environment.GetEnvironmentVariable("GAME_SERVER_PORT") != "off")
			{
				WebServer.Start(Path.Combine(root, "web"), WebServer.defaultPort, Support.hashKey);
				if (string.IsNullOrEmpty(System.Environment.GetEnvironmentVariable("GAME_WEB_ROOT")))
					System.Environment.SetEnvironmentVariable("GAME_WEB_ROOT", WebServer.address);
			}
			Host.resources["default_user_pic"] = new Texture2D(50, 50) { name = "default_user_pic" };
			Scenes.Register();
			if (firstScene == null) Host.Start(0);
			else Host.Start(firstScene);
		}

		public static void Stop()
		{
			WebServer.Stop();
		}

		/// <summary>A text file of assets/ as the TextAsset a build would hold.</summary>
		public static TextAsset Text(string file)
		{
			return new TextAsset(File.ReadAllText(Path.Combine(root, "assets", file)));
		}

		/// <summary>Moves the mouse to X, Y counted from the top left, as GUI rectangles are.</summary>
		public static void Mouse(float x, float y)
		{
			Input.SetMousePosition(x, Screen.height - y);
		}

		/// <summary>Presses a mouse button at X, Y (from the top left) for one frame, then lets go.</summary>
		public static void Click(float x, float y, int button)
		{
			Mouse(x, y);
			Input.SetMouseButton(button, true);
			Host.Step();
			Input.SetMouseButton(button, false);
			Host.Step();
		}

		/// <summary>Where the named object is, which way it faces, and its material's alpha if it has a renderer.</summary>
		public static string Where(string name)
		{
			GameObject go = GameObject.Find(name);
			if (go == null) return name + ": not found";
			Transform t = go.transform;
			Renderer r = go.GetComponent<Renderer>();
			return name + ": position " + t.position + " forward " + t.forward + (r != null ? " alpha " + r.material.color.a : "");
		}

		/// <summary>The visuals shown on screen (the HUD's icons, backgrounds): name, rectangle, texture, alpha.</summary>
		public static string Visuals()
		{
			StringBuilder b = new StringBuilder();
			foreach (GUIVisual v in UnityEngine.Object.FindObjectsOfType(typeof(GUIVisual)))
				if (v.visible)
					b.AppendLine(v.name + " " + v.rect + " " + v.texture.name + " alpha " + v.alpha);
			return b.ToString().TrimEnd();
		}

		static string FindRoot()
		{
			for (DirectoryInfo d = new DirectoryInfo(AppContext.BaseDirectory); d != null; d = d.Parent)
				if (Directory.Exists(Path.Combine(d.FullName, "web")) && Directory.Exists(Path.Combine(d.FullName, "src")))
					return d.FullName;
			return Directory.GetCurrentDirectory();
		}
	}
}
