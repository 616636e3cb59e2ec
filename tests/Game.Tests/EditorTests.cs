using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;
using Example;

namespace Game.Tests
{
	/// <summary>The GUI layout editor scene, driven by mouse and keys as typed input would.</summary>
	public class EditorTests
	{
		/// <summary>Starts the editor scene, on the layout text given as GAME_EDITOR_LAYOUT's file, and runs until
		/// the editor has taken the loader's layers.</summary>
		static GUIEditor Open(string layout = null)
		{
			string file = Path.Combine(Path.GetTempPath(), "editor_layout_" + System.Guid.NewGuid().ToString("N") + ".txt");
			if (layout != null)
			{
				File.WriteAllText(file, layout);
				System.Environment.SetEnvironmentVariable("GAME_EDITOR_LAYOUT", file);
			}
			try
			{
				Run.Boot("GUIEditor");
			}
			finally
			{
				System.Environment.SetEnvironmentVariable("GAME_EDITOR_LAYOUT", null);
				File.Delete(file);
			}
			GUIEditor editor = (GUIEditor)Object.FindObjectOfType(typeof(GUIEditor));
			Run.Until(() => editor.rect.width == Screen.width, 60);
			return editor;
		}

		static List<EditorElement> Elements()
		{
			List<EditorElement> list = new List<EditorElement>();
			foreach (GameObject go in GameObject.FindGameObjectsWithTag("EditorElement"))
				list.Add(go.GetComponent<EditorElement>());
			return list;
		}

		/// <summary>Right click on empty space, then "new element" in the context menu.</summary>
		static EditorElement Create()
		{
			List<EditorElement> before = Elements();
			Example.Game.Click(700, 550, 1);
			Host.Step();
			Assert.Contains(GUI.draws, d => d.kind == "Button" && d.text == "new element");
			Example.Game.Click(705, 555, 0);
			Host.Step(2);
			EditorElement made = Elements().Find(e => !before.Contains(e));
			Assert.NotNull(made);
			return made;
		}

		/// <summary>Hovers at the start, holds the button, moves to the end, lets go.</summary>
		static void Drag(float x0, float y0, float x1, float y1, int button)
		{
			Example.Game.Mouse(x0, y0);
			Host.Step(2);
			Scenes.Press(x0, y0, button);
			Host.Step();
			Example.Game.Mouse(x1, y1);
			Host.Step();
			Scenes.Release(button);
			Host.Step();
		}

		static void Keys(params KeyCode[] keys)
		{
			foreach (KeyCode k in keys) Input.SetKey(k, true);
			Host.Step();
			foreach (KeyCode k in keys) Input.SetKey(k, false);
			Host.Step();
		}

		static string Export()
		{
			int from = Host.log.Count;
			Keys(KeyCode.S);
			string json = Host.log.FindLast(l => l.Contains("\"elements\""));
			Assert.True(Host.log.IndexOf(json) >= from, "S logged no JSON");
			return json;
		}

		/// <summary>Loads a layout text through a plain GUIFileLoader, as _Init holds one.</summary>
		static GUIFileLoader Load(string json)
		{
			GUIFileLoader loader = new GameObject("Loader").AddComponent<GUIFileLoader>();
			loader.defaultGUIFile = new TextAsset(json);
			loader.StartCoroutine(loader.Initialize());
			Run.Until(() => loader.finished, 60);
			return loader;
		}

		[Fact]
		public void Right_click_and_new_element_creates_a_boxed_element_at_the_centre()
		{
			Open();
			EditorElement e = Create();
			Assert.StartsWith("GUI Element - UNNAMED ", e.gameObject.name);
			Assert.Equal(new Rect(400, 300, 100, 100), e.rect);
			Host.Step();
			Assert.Contains(GUI.draws, d => d.kind == "Box" && d.texture == "element" && d.rect.Contains(new Vector2(450, 350)));
		}

		[Fact]
		public void Drags_move_resize_and_set_the_pivot_and_the_panel_edits_properties()
		{
			Open();
			EditorElement e = Create();
			Drag(450, 350, 550, 250, 0);
			Assert.Equal(new Rect(500, 200, 100, 100), e.rect);
			Assert.Contains(GUI.draws, d => d.kind == "TextField" && d.text == e.elementName);

			// The 4 pixel band past the bottom right corner resizes, keeping the aspect.
			Drag(602, 302, 652, 332, 0);
			Assert.Equal(new Rect(500, 200, 150, 150), e.rect);

			// A right drag to near the top left corner snaps the pivot there.
			Drag(550, 250, 505, 205, 1);
			Assert.Equal(new Vector2(500, 200), e.scalingBehaviour.GetPivot(e.rect));

			// The panel's toggle lets the aspect go; the right edge then resizes the width alone.
			Example.Game.Click(10, 30, 0);
			Assert.False(e.scalingBehaviour.keepAspect);
			Drag(652, 260, 682, 260, 0);
			Assert.Equal(new Rect(500, 200, 180, 150), e.rect);

			// Moved over the panel's place, the panel is drawn at the right edge and takes the clicks there.
			Drag(590, 275, 140, 125, 0);
			Example.Game.Mouse(610, 30);
			Host.Step(2);
			Example.Game.Click(610, 30, 0);
			Assert.Contains(GUI.draws, d => d.kind == "Toggle" && d.text == "[x] always keep aspect" && d.rect.x == 600);
		}

		[Fact]
		public void Ctrl_Z_undoes_a_move_Ctrl_Shift_Z_redoes_it_and_S_logs_JSON_that_loads_back()
		{
			Open();
			EditorElement a = Create();
			EditorElement b = Create();
			Drag(450, 350, 250, 150, 0);
			Keys(KeyCode.LeftControl, KeyCode.Z);
			Assert.Equal(new Rect(400, 300, 100, 100), b.rect);
			Keys(KeyCode.LeftControl, KeyCode.LeftShift, KeyCode.Z);
			Assert.Equal(new Rect(200, 100, 100, 100), b.rect);
			Drag(302, 202, 352, 252, 0);
			Assert.Equal(new Rect(200, 100, 150, 150), b.rect);

			string json = Export();
			GUIFileLoader loader = Load(json);
			Assert.Equal(new Rect(400, 300, 100, 100), loader.elements[a.elementName].rect);
			Assert.Equal(new Rect(200, 100, 150, 150), loader.elements[b.elementName].rect);
			Assert.Equal("Default", loader.elements[b.elementName].layer.layerName);

			// Undoing b's creation, past its resize and move, hides it and closes its panel.
			for (int i = 0; i < 3; i++)
				Keys(KeyCode.LeftControl, KeyCode.Z);
			Assert.False(b.enabled);
			Assert.DoesNotContain(GUI.draws, d => d.kind == "TextField" && d.text == b.elementName);
		}

		[Fact]
		public void A_kept_aspect_edge_dragged_past_the_other_edge_and_on_leaves_a_usable_rect()
		{
			Open();
			EditorElement e = Create();
			Example.Game.Mouse(450, 298);
			Host.Step(2);
			Scenes.Press(450, 298, 0);
			Host.Step();
			foreach (float y in new float[] { 420, 430, 250 })
			{
				Example.Game.Mouse(450, y);
				Host.Step();
			}
			Scenes.Release(0);
			Host.Step();
			Assert.Equal(new Rect(400, 220, 0, 180), e.rect);
		}

		[Fact]
		public void A_drag_released_over_another_element_ends_on_the_dragged_one_and_undoes()
		{
			Open();
			EditorElement a = Create();
			EditorElement b = Create();
			Drag(450, 350, 150, 150, 0);
			Assert.Equal(new Rect(100, 100, 100, 100), b.rect);
			// a is dropped onto b, which is nearer and so hovered at the release.
			Drag(450, 350, 160, 160, 0);
			Assert.Equal(new Rect(110, 110, 100, 100), a.rect);
			Keys(KeyCode.LeftControl, KeyCode.Z);
			Assert.Equal(new Rect(400, 300, 100, 100), a.rect);
			Assert.Equal(new Rect(100, 100, 100, 100), b.rect);
		}

		[Fact]
		public void A_loaded_layout_comes_in_as_editor_elements_and_exports_with_new_ones_named_apart()
		{
			// The loaded element has the name the next new element would get.
			string name = "UNNAMED " + typeof(EditorElement).GetField("count", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
			Open(Scenes.blankLayout.Replace("\t[\n\t]", "\t[\n\t\t{\"name\": \"" + name + "\", \"layer\": \"Default\", \"rectangle\": {\"rect\": {\"x\": \"100\", \"y\": \"450\", \"w\": \"200\", \"h\": \"80\"}, \"depth\": \"3\", \"aspect\": {\"keep\": \"False\", \"type\": \"dontScale\", \"ignore\": \"normal\", \"scale\": \"1\", \"x\": \"200\", \"y\": \"490\"}}}\n\t]"));
			EditorElement loaded = GameObject.Find("GUI Element - " + name).GetComponent<EditorElement>();
			Assert.Equal(new Rect(100, 450, 200, 80), loaded.rect);

			Drag(200, 490, 300, 440, 0);
			EditorElement added = Create();
			Assert.NotEqual(name, added.elementName);
			GUIFileLoader loader = Load(Export());
			Assert.Equal(new Rect(200, 400, 200, 80), loader.elements[name].rect);
			Assert.Equal(added.rect, loader.elements[added.elementName].rect);
		}

		[Fact]
		public void A_layout_that_fails_to_load_opens_on_a_default_layer_and_exports()
		{
			Open("{ \"screen\": ");
			Assert.True(Run.Logged("while parsing"));
			EditorElement e = Create();
			GUIFileLoader loader = Load(Export());
			Assert.Equal("default", loader.elements[e.elementName].layer.layerName);
		}
	}
}
