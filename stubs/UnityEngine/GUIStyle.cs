// Stand-in for the engine: GUI styles and contents. Text is measured with fixed-width metrics.
namespace UnityEngine
{
	[System.Serializable]
	public class GUIStyleState
	{
		public Texture2D background;
		public Color textColor = Color.black;

		internal GUIStyleState Copy()
		{
			GUIStyleState s = new GUIStyleState();
			s.background = background;
			s.textColor = textColor;
			return s;
		}
	}

	[System.Serializable]
	public class GUIStyle
	{
		public string name = "";
		public GUIStyleState normal = new GUIStyleState();
		public GUIStyleState hover = new GUIStyleState();
		public GUIStyleState active = new GUIStyleState();
		public RectOffset border = new RectOffset();
		public RectOffset padding = new RectOffset();
		public RectOffset overflow = new RectOffset();
		public Font font;
		public int fontSize;
		public TextAnchor alignment;
		public ImagePosition imagePosition;
		public bool wordWrap;

		public GUIStyle() { }

		public GUIStyle(GUIStyle other)
		{
			name = other.name;
			normal = other.normal.Copy();
			hover = other.hover.Copy();
			active = other.active.Copy();
			border = new RectOffset(other.border.left, other.border.right, other.border.top, other.border.bottom);
			padding = new RectOffset(other.padding.left, other.padding.right, other.padding.top, other.padding.bottom);
			overflow = new RectOffset(other.overflow.left, other.overflow.right, other.overflow.top, other.overflow.bottom);
			font = other.font;
			fontSize = other.fontSize;
			alignment = other.alignment;
			imagePosition = other.imagePosition;
			wordWrap = other.wordWrap;
		}

		/// <summary>The font size in pixels; 0 means the default of 13.</summary>
		internal static float PixelSize(int fontSize) { return fontSize > 0 ? fontSize : 13f; }

		/// <summary>Width of the longest line of text: each character is 0.55 of the font size.</summary>
		internal static float TextWidth(string text, int fontSize)
		{
			if (string.IsNullOrEmpty(text))
				return 0f;
			int longest = 0;
			foreach (string line in text.Split('\n'))
				longest = Mathf.Max(longest, line.Length);
			return longest * PixelSize(fontSize) * 0.55f;
		}

		internal float LineHeight { get { return Mathf.Round(PixelSize(fontSize) * 1.25f); } }

		/// <summary>The size of the content on one line per text line, plus padding and the image.</summary>
		public Vector2 CalcSize(GUIContent content)
		{
			string text = content.text ?? "";
			float w = TextWidth(text, fontSize);
			float h = text.Length > 0 ? text.Split('\n').Length * LineHeight : 0f;
			if (content.image != null && imagePosition != ImagePosition.TextOnly)
			{
				if (imagePosition == ImagePosition.ImageAbove)
				{
					w = Mathf.Max(w, content.image.width);
					h += content.image.height;
				}
				else
				{
					w += content.image.width;
					h = Mathf.Max(h, content.image.height);
				}
			}
			return new Vector2(w + padding.left + padding.right, h + padding.top + padding.bottom);
		}

		/// <summary>The height of the text laid out in the given width, wrapping at words when wordWrap is set.</summary>
		public float CalcHeight(GUIContent content, float width)
		{
			string text = content.text ?? "";
			// Every character, spaces included, gets the same width here, whereas Unity measures
			// each glyph of the style's font, so wrap points and the resulting height can differ
			// from the engine's.
			float charWidth = PixelSize(fontSize) * 0.55f;
			float inner = width - padding.left - padding.right;
			int lines = 0;
			foreach (string line in text.Split('\n'))
			{
				if (!wordWrap)
				{
					lines++;
					continue;
				}
				int perLine = Mathf.Max(1, (int)(inner / charWidth));
				int used = 0;
				lines++;
				foreach (string word in line.Split(' '))
				{
					int len = word.Length;
					if (used > 0 && used + 1 + len > perLine)
					{
						lines++;
						used = 0;
					}
					used += (used > 0 ? 1 : 0) + len;
					while (used > perLine)
					{
						lines++;
						used -= perLine;
					}
				}
			}
			return lines * LineHeight + padding.top + padding.bottom;
		}
	}

	[System.Serializable]
	public class GUIContent
	{
		public string text = "";
		public Texture image;

		public GUIContent() { }
		public GUIContent(string text) { this.text = text; }
		public GUIContent(Texture image) { this.image = image; }
		public GUIContent(string text, Texture image) { this.text = text; this.image = image; }
	}
}
