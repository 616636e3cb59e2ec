using UnityEngine;

public class Element : RectangularBehaviour
{
	public Layer layer;
	public string elementName = "UNNAMED ";
	public string parentName = string.Empty;
	public string layerName = string.Empty;
	/// <summary>
	/// The columns and rows its visual is split into, e.g. for Master2D.Rectangle's cells.
	/// </summary>
	public int horizontalCount = 1, verticalCount = 1;
	
	/// <summary>
	/// Adds the visual and links it back here; visual.rect reads this element's rect.
	/// </summary>
	public virtual void Initialize()
	{
		gameObject.name = "GUI Element - " + elementName;
		GUIVisual visual = gameObject.AddComponent<GUIVisual>();
		visual.element = this;
		visual.horizontalCount = horizontalCount;
		visual.verticalCount = verticalCount;
	}
	
	public static Element Create()
	{
		GameObject go = new GameObject("GUI Element - *loading*");
		// Kept with the loader on _Init, so every later scene draws through the loaded layout.
		DontDestroyOnLoad(go);
		return go.AddComponent<Element>();
	}
}
