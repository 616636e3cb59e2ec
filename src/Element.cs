using UnityEngine;

public class Element : RectangularBehaviour
{
	public Layer layer;
	public string elementName = "UNNAMED ";
	public string parentName = string.Empty;
	public string layerName = string.Empty;
	
	/// <summary>
	/// Adds the visual and links it back here; visual.rect reads this element's rect.
	/// </summary>
	public virtual void Initialize()
	{
		gameObject.name = "GUI Element - " + elementName;
		GUIVisual visual = gameObject.AddComponent<GUIVisual>();
		visual.element = this;
	}
	
	public static Element Create()
	{
		GameObject go = new GameObject("GUI Element - *loading*");
		// Kept with the loader on _Init, so every later scene draws through the loaded layout.
		DontDestroyOnLoad(go);
		Element e = go.AddComponent<Element>();
		return e;
	}
}
