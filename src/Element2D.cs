using UnityEngine;

/// <summary>
/// A named Master2D element. The rect is looked up on each read, so it follows the loaded layout
/// and works even when taken before the layout has finished loading.
/// </summary>
public class Element2D
{
	string id;

	public Element2D(string id)
	{
		this.id = id;
	}

	public Rect rect
	{
		get { return Master2D.Rectangle(id); }
	}
}
