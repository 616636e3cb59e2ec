using System.Collections;
using UnityEngine;

/// <summary>
/// This class allows other scripts to display a panel with some information that can be dismissed with the push of a button.
/// It allows for customization in terms of text padding, fonts, colors and other style properties.
/// </summary>
public class FeedbackPanel : MonoBehaviour {
	public delegate void Callback();
	
	/// <summary>
	/// Fading state; alpha is tracked but OnGUI does not read it.
	/// </summary>
	protected struct FadeInfo {
		public float targetAlpha;
		public float duration;
	}
	
	// Assorted variables from the editor
	public GUIStyle bgStyle; // Style for the background
	public GUIStyle defaultTextStyle; // Style for the text
	
	/// <summary>
	/// An element to use as the background.
	/// Leave empty to not display it.
	/// </summary>
	public string element2D_background; // Shown only if not empty
	
	/// <summary>
	/// The element that connects the playerGui with the rest of this script.
	/// </summary>
	public string element2D_text; // Shown always
	
	/// <summary>
	/// The element with the button to close this panel.
	/// </summary>
	public string element2D_button; // Shown always
	
	/// <summary>
	/// GUI Depth to render this in.
	/// </summary>
	public int guiDepth = -10;
	
	/// <summary>
	/// Invoked once per button press before the panel hides itself.
	/// </summary>
	private FeedbackPanel.Callback callback; // Code to execute when the panel is closed
	private float alpha;
	
	// Private variables we need passed in
	private GUIStyle textStyle;
	private string message;
	private string button;
	
	private ButtonManager _manager;
	private ButtonManager manager {
		get {
			if (_manager == null) {
				GameObject obj = GameObject.FindWithTag("ButtonManager");
				if (obj) {
					_manager = obj.GetComponent<ButtonManager>();
				}
			}
			
			return _manager;
		}
	}

	/// <summary>
	/// Call this to show this panel.
	/// </summary>
	/// <param name="text">The text to show.</param>
	/// <param name="buttonMessage">The button message to show.</param>
	public Coroutine Show (string text, string buttonMessage) {
		return Show(text, buttonMessage, defaultTextStyle);
	}

	/// <summary>
	/// Call this to show this panel.
	/// </summary>
	/// <param name="text">The text to show.</param>
	/// <param name="buttonMessage">The button message to show.</param>
	/// <param name="style">The style in which the text should be shown.</param>
	public Coroutine Show (string text, string buttonMessage, GUIStyle style) {
		return Show(text, buttonMessage, style, null);
	}

	/// <summary>
	/// Call this to show this panel.
	/// </summary>
	/// <param name="text">The text to show.</param>
	/// <param name="buttonMessage">The button message to show.</param>
	/// <param name="style">The style in which the text should be shown.</param>
	/// <param name="onClose">Optional method to call when the user closes this panel.</param>
	public Coroutine Show (string text, string buttonMessage, GUIStyle style, Callback onClose) {
		return StartCoroutine(ShowImpl(text, buttonMessage, style, onClose));
	}
	
	/// <summary>
	/// The coroutine lasts until the panel is dismissed, so callers can yield on Show to wait for
	/// the button.
	/// </summary>
	private IEnumerator ShowImpl (string text, string buttonMessage, GUIStyle style, Callback onClose) {
		message = text;
		button = buttonMessage;
		callback = onClose;
		textStyle = style;
		
		enabled = true;
		while (enabled) { yield return null; }
	}
	
	/// <summary>
	/// Render our GUI
	/// </summary>
	private void OnGUI () {
		GUI.depth = guiDepth;
		
		// Background (if defined)
		if (!string.IsNullOrEmpty(element2D_background)) {
			GUI.Label(Master2D.Rectangle(element2D_background), string.Empty, bgStyle);
		}
		
		// Text
		GUI.Label(Master2D.Rectangle(element2D_text), message, textStyle);
		
		// Button
		if (MenuButton.RenderButton(manager, element2D_button, new GUIContent(button))) {
			// enabled = false runs before the callback, which triggers OnDisable and unsubscribes
			// the buttons; a Show that the callback calls then enables the panel again.
			enabled = false;
			
			if (callback != null) { callback.Invoke(); }
		}
	}

	/// <summary>
	/// Subscription follows enabled state, so showing and hiding the panel register and release its
	/// buttons with the manager.
	/// </summary>
	private void OnEnable () {
		manager.SubscribeButton(element2D_text);
		manager.SubscribeButton(element2D_button);
	}
	
	private void OnDisable () {
		manager.UnsubscribeButton(element2D_text);
		manager.UnsubscribeButton(element2D_button);
	}

	/// <summary>
	/// Fades the text and button in or out.
	/// </summary>
	/// <param name="info">Info about the fading in or out.</param>
	protected Coroutine Fade (FeedbackPanel.FadeInfo info) {
		// Only one fade runs at a time; a new fade starts from the current alpha.
		StopCoroutine("FadeImpl");
		return StartCoroutine("FadeImpl", info);
	}
	
	private IEnumerator FadeImpl (FeedbackPanel.FadeInfo info) {
		float startingAlpha = alpha;
		Timer t = new Timer(info.duration);
		while (t) {
			alpha = Mathf.Lerp(startingAlpha, info.targetAlpha, t.progress);
			yield return null;
		}
		alpha = info.targetAlpha;
	}
}
