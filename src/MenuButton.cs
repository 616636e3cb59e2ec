/*
 * Draws menu buttons from static calls, using the textures and style of the MenuButton that last
 * ran Start and set instance. RenderButton chooses the click, hover or normal texture from the
 * ButtonManager's state, with click taking priority over hover. It returns whether the button was
 * clicked.
 */
using ApplicationUtils;
using UnityEngine;

public class MenuButton : MonoBehaviour
{
	public Texture2D normal;
	public Texture2D hover;
	public Texture2D click;
	public GUIStyle textStyle;

	private static MenuButton instance;

	private void Start()
	{
		instance = this;
	}

	private void OnDestroy()
	{
		instance = null;
	}

	public static bool RenderButton(ButtonManager manager, string element2D, string text)
	{
		return RenderButton(manager, element2D, new GUIContent(text));
	}
	public static bool RenderButton(ButtonManager manager, string element2D, GUIContent content)
	{
		bool isSelected = manager.IsSelected(element2D);
		bool isBeingClicked = manager.IsBeingClicked(element2D);
		Rect r = Master2D.Rectangle(element2D);
		GUI.DrawTexture(r, isBeingClicked ? instance.click : isSelected ? instance.hover : instance.normal);
		GUI.Label(r, content, instance.textStyle);
		return manager.WasClicked(element2D);
	}
}
