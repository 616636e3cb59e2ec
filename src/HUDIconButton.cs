using UnityEngine;

/// <summary>
/// A clickable icon over the Master2D element element2D: draws icon, or mouseOverIcon while the
/// mouse is over it, and calls OnClick on a click while not disabled. Subclasses declare their own
/// Awake and Update, so the work is done in Start and OnGUI only.
/// </summary>
public abstract class HUDIconButton : MonoBehaviour
{
	public string element2D;
	public Texture2D icon;
	public Texture2D mouseOverIcon;
	public bool disabled;

	static GUIStyle clickArea = new GUIStyle();

	void Start()
	{
		Initialize();
	}

	/// <summary>
	/// Called once, before the first click.
	/// </summary>
	protected virtual void Initialize()
	{
	}

	protected abstract void OnClick();

	void OnGUI()
	{
		Rect r = Master2D.Rectangle(element2D);
		Texture2D tex = r.Contains(MouseInteraction.mousePosition) ? mouseOverIcon : icon;
		if (tex != null)
			GUI.DrawTexture(r, tex);
		// An invisible button over the icon takes the click.
		if (!disabled && GUI.Button(r, string.Empty, clickArea))
			OnClick();
	}
}
