/*
 * Shows a progress bar through immediate-mode GUI and fades it out when finished. Create builds a
 * new GameObject carrying the component and stores its textures and element names. OnGUI draws the
 * background, frame and filled part each frame at the current alpha. Reaching a progress of 1
 * starts EndImpl, which lowers alpha to 0 and then disables the component so OnGUI stops.
 */
using System.Collections;
using UnityEngine;

public class StatusBar : MonoBehaviour {
	/// <summary>
	/// Creates a progress bar on the screen.
	/// </summary>
	public static StatusBar Create(Texture2D background,
	                               Texture2D barBG,
	                               Texture2D barFG,
	                               string elementBG,
	                               string elementBar) {
		GameObject go = new GameObject("status");
		StatusBar status = go.AddComponent(typeof(StatusBar)) as StatusBar;
		status.background = background;
		status.bar = barBG;
		status.barContent = barFG;
		status.elementBG = elementBG;
		status.elementBar = elementBar;
		return status;
	}

	GUIStyle style;
	Texture2D bar;
	Texture2D barContent;
	Texture2D background;
	string elementBG;
	string elementBar;

	void Start() {
		// OnGUI draws only with GUI.DrawTexture and makes no GUILayout calls, so the layout pass
		// is switched off.
		useGUILayout = false;
	}

	bool ending;
	float _progress;

	public float progress {
		get { return this._progress; }
		set {
			this._progress = value;
			if (_progress >= 1) {
				End();
			}
		}
	}

	public Coroutine End() {
		// EndImpl sets ending before its first yield, and StartCoroutine runs it up to that yield
		// at once, so any later call returns null instead of starting a second fade.
		if (ending) {
			return null;
		}
		_progress = 1;
		return StartCoroutine("EndImpl");
	}

	float alpha = 1;
	IEnumerator EndImpl() {
		ending = true;
		Timer timer = new Timer(0.4f, true);
		while (timer) {
			// Alpha falls as the timer's progress rises, so at a progress of 0.5 the bar is drawn
			// half transparent.
			alpha = Mathf.Lerp(1, 0, timer.progress);
			yield return null;
		}
		alpha = 0;
		enabled = false;
	}

	void OnGUI() {
		GUI.color = new Color(1, 1, 1, alpha);
		Rect barRec = Master2D.Rectangle(elementBar);
		GUI.DrawTexture(Master2D.Rectangle(elementBG), background);
		GUI.DrawTexture(barRec, bar);
		Utils.SimpleStatBar(barRec, barContent, progress, Utils.DrainDirection.left);
	}
}
