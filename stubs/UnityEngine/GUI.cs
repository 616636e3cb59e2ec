// Stand-in for the engine: immediate-mode GUI. Nothing is drawn; every call is recorded in GUI.draws.
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>One recorded GUI call: its kind ("Box", "Button", "Label", "DrawTexture", "TextField",
	/// "Toggle"), its rect on screen (GUI.matrix applied, top-left origin), its text, the name of its
	/// texture (or null), its colour and the GUI.depth it was made at.</summary>
	public class GUIDraw
	{
		public string kind;
		public Rect rect;
		public string text;
		public string texture;
		public Color color;
		public int depth;

		public override string ToString()
		{
			return kind + " (" + rect.x + ", " + rect.y + ", " + rect.width + ", " + rect.height + ")"
				+ (string.IsNullOrEmpty(text) ? "" : " \"" + text + "\"")
				+ (texture == null ? "" : " [" + texture + "]") + (color == Color.white ? "" : " " + color) + " depth " + depth;
		}
	}

	public static class GUI
	{
		/// <summary>The draws recorded since the frame's GUI pass began.</summary>
		public static List<GUIDraw> draws = new List<GUIDraw>();

		public static Color color = Color.white;
		public static Color contentColor = Color.white;
		public static Color backgroundColor = Color.white;
		public static int depth;
		public static bool enabled = true;
		public static Matrix4x4 matrix = Matrix4x4.identity;

		/// <summary>Called before each frame's OnGUI pass: clears the draws and resets the GUI state.</summary>
		internal static void BeginFrame()
		{
			draws.Clear();
			BeginOnGUI();
		}

		/// <summary>Resets the state that the engine resets before each behaviour's OnGUI.</summary>
		internal static void BeginOnGUI()
		{
			color = Color.white;
			contentColor = Color.white;
			backgroundColor = Color.white;
			depth = 0;
			enabled = true;
			matrix = Matrix4x4.identity;
			GUILayout.Reset();
		}

		/// <summary>The rect on screen: the corners of r through GUI.matrix.</summary>
		internal static Rect ToScreen(Rect r)
		{
			Matrix4x4 m = matrix;
			float x0 = r.x, y0 = r.y, x1 = r.x + r.width, y1 = r.y + r.height;
			float minX = float.MaxValue, minY = float.MaxValue, maxX = float.MinValue, maxY = float.MinValue;
			float[] xs = { x0, x1, x1, x0 };
			float[] ys = { y0, y0, y1, y1 };
			for (int i = 0; i < 4; i++)
			{
				float px = m.m00 * xs[i] + m.m01 * ys[i] + m.m03;
				float py = m.m10 * xs[i] + m.m11 * ys[i] + m.m13;
				if (px < minX) minX = px;
				if (px > maxX) maxX = px;
				if (py < minY) minY = py;
				if (py > maxY) maxY = py;
			}
			return new Rect(minX, minY, maxX - minX, maxY - minY);
		}

		internal static GUIDraw Record(string kind, Rect r, string text, Texture texture, Color c)
		{
			GUIDraw d = new GUIDraw();
			d.kind = kind;
			d.rect = ToScreen(r);
			d.text = text;
			d.texture = texture != null ? texture.name : null;
			d.color = c;
			d.depth = depth;
			draws.Add(d);
			return d;
		}

		/// <summary>True when the left mouse button went down this frame inside the screen rect.</summary>
		internal static bool Clicked(Rect screenRect)
		{
			if (!enabled || !Input.GetMouseButtonDown(0))
				return false;
			Vector3 m = Input.mousePosition;
			float x = m.x, y = Screen.height - m.y;
			return x >= screenRect.x && x < screenRect.x + screenRect.width && y >= screenRect.y && y < screenRect.y + screenRect.height;
		}

		static Texture Background(GUIStyle style)
		{
			return style != null && style.normal != null ? style.normal.background : null;
		}

		static Color TextColor() { return color * contentColor; }

		public static void Label(Rect position, string text) { Label(position, new GUIContent(text), null); }
		public static void Label(Rect position, string text, GUIStyle style) { Label(position, new GUIContent(text), style); }
		public static void Label(Rect position, Texture image, GUIStyle style) { Label(position, new GUIContent(image), style); }

		public static void Label(Rect position, GUIContent content, GUIStyle style)
		{
			Texture tex = content.image != null ? content.image : Background(style);
			Record("Label", position, content.text, tex, TextColor());
		}

		public static void Box(Rect position, string text) { Box(position, text, null); }

		public static void Box(Rect position, string text, GUIStyle style)
		{
			Record("Box", position, text, Background(style), color * backgroundColor);
		}

		public static bool Button(Rect position, string text, GUIStyle style)
		{
			GUIDraw d = Record("Button", position, text, Background(style), color * backgroundColor);
			return Clicked(d.rect);
		}

		public static void DrawTexture(Rect position, Texture image) { DrawTexture(position, image, ScaleMode.StretchToFill); }

		public static void DrawTexture(Rect position, Texture image, ScaleMode scaleMode)
		{
			Record("DrawTexture", position, null, image, color);
		}
	}

	public static class GUIUtility
	{
		/// <summary>Rotates the GUI matrix by angle degrees (clockwise on screen) around pivot.</summary>
		public static void RotateAroundPivot(float angle, Vector2 pivotPoint)
		{
			Around(pivotPoint, Quaternion.Euler(0f, 0f, angle), Vector3.one);
		}

		/// <summary>Scales the GUI matrix around pivot.</summary>
		public static void ScaleAroundPivot(Vector2 scale, Vector2 pivotPoint)
		{
			Around(pivotPoint, Quaternion.identity, new Vector3(scale.x, scale.y, 1f));
		}

		static void Around(Vector2 pivot, Quaternion q, Vector3 s)
		{
			Vector3 p = new Vector3(pivot.x, pivot.y, 0f);
			GUI.matrix = Matrix4x4.TRS(p, q, s) * Matrix4x4.TRS(-p, Quaternion.identity, Vector3.one) * GUI.matrix;
		}
	}

	/// <summary>Automatic layout: elements stack down an area, or across inside a horizontal group,
	/// with a fixed line height.</summary>
	public static class GUILayout
	{
		const float LineHeight = 20f;
		const float Spacing = 4f;

		class Group
		{
			public bool horizontal;
			public float x, y, width;
			public float cx, cy;
			public float usedWidth, usedHeight;
		}

		static List<Group> groups = new List<Group>();

		internal static void Reset() { groups.Clear(); }

		static Group Top
		{
			get
			{
				if (groups.Count == 0)
					Push(false, new Rect(0, 0, Screen.width, Screen.height));
				return groups[groups.Count - 1];
			}
		}

		static void Push(bool horizontal, Rect r)
		{
			Group g = new Group();
			g.horizontal = horizontal;
			g.x = g.cx = r.x;
			g.y = g.cy = r.y;
			g.width = r.width;
			groups.Add(g);
		}

		/// <summary>Takes the next rect of the current group for an element of the given width.</summary>
		static Rect Next(float width)
		{
			Group g = Top;
			Rect r;
			if (g.horizontal)
			{
				r = new Rect(g.cx, g.cy, width, LineHeight);
				g.cx += width + Spacing;
				g.usedWidth += width + Spacing;
				g.usedHeight = Mathf.Max(g.usedHeight, LineHeight);
			}
			else
			{
				r = new Rect(g.x, g.cy, g.width, LineHeight);
				g.cy += LineHeight + Spacing;
				g.usedHeight += LineHeight + Spacing;
				g.usedWidth = Mathf.Max(g.usedWidth, g.width);
			}
			return r;
		}

		static float TextWidth(string text)
		{
			return GUIStyle.TextWidth(text, 0) + 8f;
		}

		public static void BeginArea(Rect screenRect) { Push(false, screenRect); }

		public static void EndArea() { groups.RemoveAt(groups.Count - 1); }

		public static void BeginHorizontal()
		{
			Group parent = Top;
			Push(true, new Rect(parent.cx, parent.cy, parent.width, LineHeight));
		}

		public static void EndHorizontal()
		{
			Group g = groups[groups.Count - 1];
			groups.RemoveAt(groups.Count - 1);
			Group parent = Top;
			if (parent.horizontal)
			{
				parent.cx += g.usedWidth;
				parent.usedWidth += g.usedWidth;
			}
			else
			{
				float h = Mathf.Max(g.usedHeight, LineHeight) + Spacing;
				parent.cy += h;
				parent.usedHeight += h;
			}
		}

		public static void Label(string text)
		{
			GUI.Record("Label", Next(TextWidth(text)), text, null, GUI.color * GUI.contentColor);
		}

		public static bool Button(string text)
		{
			GUIDraw d = GUI.Record("Button", Next(TextWidth(text)), text, null, GUI.color * GUI.backgroundColor);
			return GUI.Clicked(d.rect);
		}

		/// <summary>Where the text field last clicked sits: it has the keyboard focus.</summary>
		static Vector2 focus = new Vector2(-1f, -1f);

		/// <summary>Records the field; a click inside it takes the focus, and the focused field takes the text
		/// typed this frame ('\b' deletes the last character).</summary>
		public static string TextField(string text)
		{
			GUIDraw d = GUI.Record("TextField", Next(Mathf.Max(TextWidth(text), 100f)), text, null, GUI.color);
			if (GUI.Clicked(d.rect)) focus = new Vector2(d.rect.x, d.rect.y);
			if (focus == new Vector2(d.rect.x, d.rect.y))
				foreach (char c in Input.inputString)
					text = c == '\b' ? text.Substring(0, System.Math.Max(0, text.Length - 1)) : text + c;
			return text;
		}

		/// <summary>Records the toggle; a click inside it flips the value.</summary>
		public static bool Toggle(bool value, string text)
		{
			GUIDraw d = GUI.Record("Toggle", Next(TextWidth(text) + LineHeight), (value ? "[x]" : "[ ]") + text, null, GUI.color);
			return GUI.Clicked(d.rect) ? !value : value;
		}
	}

	public enum ScaleMode { StretchToFill }

	public enum TextAnchor { UpperCenter = 1, MiddleLeft = 3, MiddleCenter, MiddleRight }

	public enum ImagePosition { ImageLeft, ImageAbove, ImageOnly, TextOnly }
}
