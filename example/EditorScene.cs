using System;
using System.IO;
using UnityEngine;

namespace Example
{
	/// <summary>The GUI layout editor's own scene.</summary>
	public static partial class Scenes
	{
		/// <summary>
		/// The layout the editor opens when GAME_EDITOR_LAYOUT names no file: the 800x600 screen, the
		/// "Default" layer and no elements.
		/// </summary>
		public const string blankLayout = "{\n\t\"screen\": {\"w\": \"800\", \"h\": \"600\"},\n\t\"layers\":\n\t[\n\t\t{\"name\": \"Default\", \"depth\": \"0\"}\n\t],\n\t\"elements\":\n\t[\n\t]\n}\n";

		/// <summary>
		/// Build index 10: the camera, the GUIEditor with its cursor textures (it makes the
		/// MouseInteraction, tagged so, in its Start) and the GUIFileLoader it puts in editor mode,
		/// holding the layout to edit (the file GAME_EDITOR_LAYOUT names, or a blank layout).
		/// </summary>
		static void Editor()
		{
			GameObject cam = new GameObject("Main Camera");
			cam.tag = "MainCamera";
			cam.AddComponent<Camera>();

			GameObject loader = new GameObject("GUIFileLoader");
			loader.tag = "GUIFileLoader";
			string file = System.Environment.GetEnvironmentVariable("GAME_EDITOR_LAYOUT");
			loader.AddComponent<GUIFileLoader>().defaultGUIFile = new TextAsset(string.IsNullOrEmpty(file) ? blankLayout : File.ReadAllText(file));

			GUIEditor editor = new GameObject("GUIEditor").AddComponent<GUIEditor>();
			editor.normal = Blank("cursor_normal", 16, 16);
			editor.translate = Blank("cursor_translate", 32, 32);
			editor.scale = Blank("cursor_scale", 32, 32);
			editor.rotate = Blank("cursor_rotate", 32, 32);
			editor.pivot = Blank("cursor_pivot", 32, 32);
		}

		/// <summary>Moves the mouse to X, Y (from the top left) and holds the button down (0 left, 1 right) until Release.</summary>
		public static void Press(float x, float y, int button)
		{
			Game.Mouse(x, y);
			Input.SetMouseButton(button, true);
		}

		/// <summary>Lets go of the mouse button.</summary>
		public static void Release(int button)
		{
			Input.SetMouseButton(button, false);
		}
	}
}
