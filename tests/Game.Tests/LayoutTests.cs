/*
 * Checks the loaded GUI layout end to end. Boot starts the game and, when given text, swaps it in
 * as the loader's default file. Tests then wait on the loader, look elements up by name through
 * Master2D, and inspect the recorded GUI draw calls. Layout reads the shipped layout file so a
 * test can edit a copy of it.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>The GUI layout file, the Master2D draws and TextGenerator.</summary>
	public class LayoutTests
	{
		static GUIFileLoader Loader()
		{
			return (GUIFileLoader)UnityEngine.Object.FindObjectOfType(typeof(GUIFileLoader));
		}

		/// <summary>Boots; when layout is given, it replaces assets/gui_layout.txt before the loader reads it.</summary>
		static void Boot(string layout = null)
		{
			Run.Boot();
			// Cleared here so the draw checks only see calls made after this boot.
			GUI.draws.Clear();
			Run.Until(() => Loader() != null);
			// The swap needs the loader object to exist, which is why it comes after the wait
			// above.
			if (layout != null)
				Loader().defaultGUIFile = new TextAsset(layout);
		}

		static string Layout()
		{
			return File.ReadAllText(Path.Combine(Example.Game.root, "assets", "gui_layout.txt"));
		}

		static bool Drawn(string kind, Rect r, string texture = null)
		{
			// A null texture matches any texture, while the rect must be exactly equal.
			return GUI.draws.Any(d => d.kind == kind && d.rect == r && (texture == null || d.texture == texture));
		}

		[Fact]
		public void The_layout_file_loads_into_named_elements_that_survive_scene_loads()
		{
			Boot();
			Run.Until(() => Loader().finished);
			GameObject play = GameObject.Find("GUI Element - PLAY_BUTTON");
			Assert.NotNull(play.GetComponent<GUIVisual>());
			Assert.Equal("Default", play.GetComponent<Element>().layer.layerName);
			Assert.Equal(new Rect(480, 380, 220, 60), Master2D.Rectangle("PLAY_BUTTON"));
			// Loading the loading screen after the menu is up shows that the element objects
			// outlive a scene change; the two steps give the new scene time to lay out its bar.
			Run.Until(() => Application.loadedLevelName == "_MainMenu");
			Application.LoadLevel("_LoadingScreen");
			Host.Step(2);
			Assert.Equal(new Rect(400, 450, 360, 20), Master2D.Rectangle("LOADINGBAR"));
			// Any log line starting with "Error" fails the test, and the whole log is shown as the
			// message.
			Assert.False(Host.log.Any(l => l.StartsWith("Error")), string.Join("\n", Host.log));
		}

		[Fact]
		public void A_moved_rectangle_in_the_file_moves_the_draw()
		{
			// Moves PLAY_BUTTON from (480, 380) to (100, 300). If the text were not found, the
			// layout would stay unchanged and the wait below would never see the draw.
			Boot(Layout().Replace("\"x\": \"480\", \"y\": \"380\"", "\"x\": \"100\", \"y\": \"300\""));
			Run.Until(() => Drawn("DrawTexture", new Rect(100, 300, 220, 60), "button_normal"));
			Assert.Contains(GUI.draws, d => d.kind == "Label" && d.rect == new Rect(100, 300, 220, 60) && d.text == "Play");
			Assert.Contains(GUI.draws, d => d.kind == "DrawTexture" && d.rect == new Rect(40, 110, 320, 440));
		}

		[Fact]
		public void Master2D_gives_grid_cells_images_and_outlined_text()
		{
			Boot();
			Run.Until(() => Loader().finished);
			GameObject.Find("GUI Element - CONTROLS").GetComponent<GUIVisual>().horizontalCount = 3;
			GameObject.Find("GUI Element - CONTROLS").GetComponent<GUIVisual>().verticalCount = 2;
			// CONTROLS is 600 by 200 at (100, 170), so three columns make cells 200 wide and two
			// rows make them 100 tall. Column 2, row 1 therefore starts at x = 100 + 2 × 200 = 500
			// and y = 170 + 100 = 270.
			Assert.Equal(new Rect(500, 270, 200, 100), Master2D.Rectangle("CONTROLS", 2, 1));
			// An unknown name gives the empty rect rather than failing.
			Assert.Equal(new Rect(), Master2D.Rectangle("NOT_IN_THE_FILE"));
			Assert.Equal("blank", Master2D.Content("LINE_LEFT").image.name);
			// The main menu draws its subtext outlined: the outline 2, 1 off, then the text.
			Run.Until(() => Drawn("Label", new Rect(400, 200, 360, 80)));
			Assert.True(Drawn("Label", new Rect(402, 201, 360, 80)));
			Assert.True(Drawn("DrawTexture", new Rect(40, 110, 320, 440), "blank"));
		}

		[Fact]
		public void TextGenerator_makes_a_texture_per_text_and_keeps_it()
		{
			TextGenerator tg = new GameObject("TextGenerator").AddComponent<TextGenerator>();
			Texture2D a = tg.GetText("Loading", 35, new Vector2(2, 2));
			Assert.True(a.width > 0 && a.height > 0);
			// The same text, size and offset return the very same texture object, so GetText keeps
			// what it made.
			Assert.Same(a, tg.GetText("Loading", 35, new Vector2(2, 2)));
			Assert.NotSame(a, tg.GetText("Play", 35, new Vector2(2, 2)));
			// The same text at another size is a texture of its own, of that size.
			Assert.True(tg.GetText("Loading", 20).height < a.height);
		}

		[Fact]
		public void A_visual_cut_off_at_the_bottom_stays_in_its_rect_and_shows_all_once_uncut()
		{
			Run.Boot(Example.Scenes.stages[0]);
			GUIVisual bar = null;
			Run.Until(() => (bar = GameObject.Find("HUD_PLAYER_HEALTH")?.GetComponent<GUIVisual>()) != null);
			Vector2[] full = bar.GetComponent<MeshFilter>().mesh.uv;
			Camera cam = bar.element.layer.layerCamera;
			bar.cutoffSettings.bottom = 0.25f;
			// Viewport y grows upward from 0 to 1, while GUI rects grow downward, so y is flipped
			// before it is checked against the rect.
			float y = Screen.height - cam.WorldToViewportPoint(bar.transform.position).y * Screen.height;
			Assert.InRange(y, bar.rect.y, bar.rect.yMax);
			bar.cutoffSettings.bottom = 0;
			// Arrays compare element by element, so clearing the cutoff must restore every UV
			// exactly.
			Assert.Equal(full, bar.GetComponent<MeshFilter>().mesh.uv);
		}
	}
}
