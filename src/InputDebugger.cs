/*
 * Draws a strip along the bottom of the screen with one slot for each GameButton value. A slot
 * turns green while the assigned controller reports that button pressed. All shapes use one lazily
 * created 1×1 white texture stretched over a rectangle and tinted through GUI.color. The previous
 * color is restored after each draw.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class InputDebugger : MonoBehaviour {
	public CharacterGameController controller;
	
	private Texture2D _tex;
	private float margin = 5;
	private float buttonHeight = 30;
	
	public GUIStyle debugStyle = new GUIStyle();
	
	private List<GameButton> buttons = new List<GameButton>();
	
	void Awake() {
		foreach (int val in Enum.GetValues(typeof(GameButton))) {
			GameButton b = (GameButton)((int)Enum.ToObject(typeof(GameButton), val));
			buttons.Add(b);
		}
	}
	
	void OnGUI() {
		Color previous = GUI.color;
		
		float width = Screen.width-20;
		// Margins go before every slot and after the last; e.g. screen width 820 gives width 800,
		// and with 8 buttons each slot is (800 - 5) / 8 - 5 = 94.375 pixels.
		float buttonWidth = (width - margin) / buttons.Count - margin;
		float height = buttonHeight + 2*margin;
		
		// The strip sits 10 pixels above the bottom edge and 10 from each side.
		Rect r = new Rect(10, Screen.height - (height + 10), width, height);
		GUI.color = new Color(0,0,0,0.3f);
		GUI.DrawTexture(r, tex);
		r.x += margin;
		r.y += margin;
		r.height = buttonHeight;
		r.width = buttonWidth;
		
		foreach (GameButton button in buttons) {
			DrawButton(button, r);
			r.x += r.width + margin;
		}
		
		GUI.color = previous;
	}
	
	void DrawButton(GameButton button, Rect r) {
		// Without a controller, only the background strip is drawn.
		if (controller == null) {
			return;
		}
		
		Color prev = GUI.color;
		GUI.color = (controller.GetButton(button)) 
						? new Color(0.2f, 0.8f, 0.2f, 0.3f)
						: new Color(0, 0, 0, 0.3f);
		GUI.DrawTexture(r, tex, ScaleMode.StretchToFill);
		GUI.color = Color.white;
		
		GUI.Label(r, button.ToString(), debugStyle);
		GUI.color = prev;
	}
	
	/// <summary>
	/// Draws a box with centre crosshairs and a green bar from the centre to the vector's tip.
	/// </summary>
	void DrawVector(Vector2 v, Rect r) {
		Color prev = GUI.color;
		
		GUI.color = new Color(0, 0, 0, 0.3f);
		GUI.DrawTexture(r, tex);
		
		float centerX = r.x + r.width * 0.5f;
		float centerY = r.y + r.height * 0.5f;
		
		GUI.color = new Color(0.2f, 0.8f, 0.2f, 0.8f);
		// Clamped to length 1 so the bar stays inside the box; the negative height makes positive
		// y point up, since GUI y grows downward.
		v = Utils.ClampVector(v, 1);
		Rect vectorRect = new Rect (
			centerX, 
			centerY, 
			0.5f * r.width * v.x, 
			-0.5f * r.height * v.y
			);
		GUI.DrawTexture(vectorRect, tex);
		
		GUI.color = new Color(1f,1,1,0.5f);
		float lineWidth = 1;
		Rect vLine = new Rect(centerX - 0.5f * lineWidth, r.y, lineWidth, r.height);
		Rect hLine = new Rect(r.x, centerY - 0.5f * lineWidth, r.width, lineWidth);
		GUI.DrawTexture(vLine, tex);
		GUI.DrawTexture(hLine, tex);
		
		GUI.color = prev;
	}
	
	Texture2D tex {
		get {
			if (_tex == null) {
				// White, so GUI.color alone sets the drawn color.
				_tex = new Texture2D(1, 1, TextureFormat.ARGB32, false);
				_tex.SetPixel(0, 0, Color.white);
				_tex.Apply();
			}
			return _tex;
		}
	}
}
