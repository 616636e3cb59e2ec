using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Turns Master2D elements into buttons. The mouse selects the button it moves over and clicks it
/// when pressed and released over it; while allowKeyboardSelect is set, the arrow keys move the
/// selection through the buttons in subscription order and Return or Jump clicks it. A button plays
/// its hover sound when it becomes selected and its click sound when clicked.
/// </summary>
public class ButtonManager : MonoBehaviour
{
	class Button
	{
		public string element;
		public string hoverSound;
		public string clickSound;
	}

	public bool allowKeyboardSelect = true;

	List<Button> buttons = new List<Button>();
	string selected;
	string hovered;
	string pressed;
	string clicked;
	Vector3 lastMouse;

	public void SubscribeButton(string element)
	{
		SubscribeButton(element, null, null);
	}

	/// <summary>
	/// Subscribing an element again only replaces its sounds, as a menu that is loaded anew
	/// subscribes its buttons again.
	/// </summary>
	public void SubscribeButton(string element, string hoverSound, string clickSound)
	{
		Button b = Find(element);
		if (b == null)
		{
			b = new Button();
			b.element = element;
			buttons.Add(b);
		}
		b.hoverSound = hoverSound;
		b.clickSound = clickSound;
	}

	public void UnsubscribeButton(string element)
	{
		buttons.Remove(Find(element));
		if (selected == element) selected = null;
		if (hovered == element) hovered = null;
		if (pressed == element) pressed = null;
		if (clicked == element) clicked = null;
	}

	public bool IsSelected(string element)
	{
		return selected == element;
	}

	/// <summary>
	/// True while the mouse button that went down over the element is held over it.
	/// </summary>
	public bool IsBeingClicked(string element)
	{
		return pressed == element && hovered == element;
	}

	/// <summary>
	/// True once for a click made this frame; reading it uses the click up, so a GUI pass that
	/// runs several times in a frame acts on it once.
	/// </summary>
	public bool WasClicked(string element)
	{
		if (clicked != element)
			return false;
		clicked = null;
		return true;
	}

	Button Find(string element)
	{
		return buttons.Find(b => b.element == element);
	}

	void Select(string element)
	{
		if (selected == element)
			return;
		selected = element;
		if (element != null)
			Play(Find(element).hoverSound);
	}

	void Click(string element)
	{
		clicked = element;
		Play(Find(element).clickSound);
	}

	static void Play(string sound)
	{
		if (string.IsNullOrEmpty(sound))
			return;
		ManagedClip clip = ManagedAudio.GetClip(sound);
		if (clip != null)
			clip.PlayOnce();
	}

	void Update()
	{
		clicked = null;

		// Input counts y from the bottom of the screen, element rects from the top.
		Vector3 mouse = Input.mousePosition;
		Vector2 point = new Vector2(mouse.x, Screen.height - mouse.y);

		// The latest subscribed button lies on top, e.g. a feedback panel over a result screen.
		hovered = null;
		for (int i = buttons.Count - 1; i >= 0 && hovered == null; i--)
		{
			if (Master2D.Rectangle(buttons[i].element).Contains(point))
				hovered = buttons[i].element;
		}

		// The mouse takes the selection only when it moves, so a resting pointer leaves a keyboard
		// selection alone.
		if (mouse != lastMouse)
			Select(hovered);
		lastMouse = mouse;

		if (Input.GetMouseButtonDown(0))
			pressed = hovered;
		if (Input.GetMouseButtonUp(0))
		{
			if (pressed != null && pressed == hovered)
				Click(pressed);
			pressed = null;
		}

		if (allowKeyboardSelect && buttons.Count > 0)
		{
			// With nothing selected, index is -1: down starts at the first button, up at the last.
			int index = buttons.FindIndex(b => b.element == selected);
			if (Input.GetKeyDown(KeyCode.DownArrow) || Input.GetKeyDown(KeyCode.RightArrow))
				Select(buttons[(index + 1) % buttons.Count].element);
			else if (Input.GetKeyDown(KeyCode.UpArrow) || Input.GetKeyDown(KeyCode.LeftArrow))
				Select(buttons[index <= 0 ? buttons.Count - 1 : index - 1].element);
			else if (selected != null && (Input.GetKeyDown(KeyCode.Return) || Input.GetButtonDown("Jump")))
				Click(selected);
		}
	}
}
