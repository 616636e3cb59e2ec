using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Named screen elements of the loaded GUI layout, read from the scene: the layout file builds one
/// Element per entry, named "GUI Element - " plus its name, with a GUIVisual holding its texture.
/// Rects are GUI space, origin at the top left. An id that is not loaded (yet) gives an empty rect
/// and draws nothing.
/// </summary>
public static class Master2D
{
	static Dictionary<string, Element> elements = new Dictionary<string, Element>();
	static GUIPlayer player;

	/// <summary>
	/// Found by object name once and kept until that object is destroyed, e.g. by a scene change.
	/// </summary>
	static Element GetElement(string id)
	{
		Element e;
		if (!elements.TryGetValue(id, out e) || e == null)
		{
			GameObject go = GameObject.Find("GUI Element - " + id);
			e = go != null ? go.GetComponent<Element>() : null;
			if (e != null)
				elements[id] = e;
		}
		return e;
	}

	/// <summary>
	/// The element's texture; without one, the GUIPlayer's imageNotFoundTexture.
	/// </summary>
	static Texture2D GetTexture(Element e)
	{
		GUIVisual visual = e.GetComponent<GUIVisual>();
		if (visual != null && visual.texture != null)
			return visual.texture;
		if (player == null)
			player = (GUIPlayer)Object.FindObjectOfType(typeof(GUIPlayer));
		return player != null ? player.imageNotFoundTexture : null;
	}

	public static Rect Rectangle(string id)
	{
		Element e = GetElement(id);
		return e != null ? e.rect : new Rect();
	}

	/// <summary>
	/// A cell of the element split into the GUIVisual's horizontalCount columns and verticalCount
	/// rows, counted from the top left. Example: a 300x100 element with 3 columns and 2 rows gives
	/// cell (2, 1) at x + 200, y + 50, size 100x50.
	/// </summary>
	public static Rect Rectangle(string id, int column, int row)
	{
		Element e = GetElement(id);
		if (e == null)
			return new Rect();
		GUIVisual visual = e.GetComponent<GUIVisual>();
		Rect r = e.rect;
		float w = r.width / visual.horizontalCount;
		float h = r.height / visual.verticalCount;
		return new Rect(r.x + column * w, r.y + row * h, w, h);
	}

	/// <summary>
	/// Draws the element's texture over its rect, tinted by GUI.color and placed through GUI.matrix
	/// like any GUI call; call from OnGUI.
	/// </summary>
	public static void Image(string id)
	{
		Element e = GetElement(id);
		if (e == null)
			return;
		Texture2D tex = GetTexture(e);
		if (tex != null)
			GUI.DrawTexture(e.rect, tex);
	}

	/// <summary>
	/// The element's texture as GUI content.
	/// </summary>
	public static GUIContent Content(string id)
	{
		Element e = GetElement(id);
		return e != null ? new GUIContent(GetTexture(e)) : new GUIContent();
	}

	public static Element2D GetElement2D(string id)
	{
		return new Element2D(id);
	}

	/// <summary>
	/// A black outline offset by one pixel right and down.
	/// </summary>
	public static void TextWithOutline(Rect r, string text, GUIStyle style)
	{
		TextWithOutline(r, text, style, Color.black, new Vector2(1, 1));
	}

	/// <summary>
	/// Draws the text moved by offset in the outline colour, then the text itself on top in rect.
	/// </summary>
	public static void TextWithOutline(Rect r, string text, GUIStyle style, Color outline, Vector2 offset)
	{
		Color content = GUI.contentColor;
		GUI.contentColor = outline;
		GUI.Label(new Rect(r.x + offset.x, r.y + offset.y, r.width, r.height), text, style);
		GUI.contentColor = content;
		GUI.Label(r, text, style);
	}
}
