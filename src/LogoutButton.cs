/*
 * A HUD button that logs the player out of Facebook and, as an IFBListener, fades a list of
 * dependent icons in on login and out on logout. A counter tracks running fades, and the button
 * becomes clickable again only after all of them finish.
 */
using System.Collections;
using UnityEngine;

public class LogoutButton : HUDIconButton, IFBListener {
	protected struct FadeInfo {
		public HUDIcon subject;
		public float targetAlpha;
		public float duration;
		
		public FadeInfo (HUDIcon subject, float targetAlpha, float duration) {
			this.subject = subject;
			this.targetAlpha = targetAlpha;
			this.duration = duration;
		}
	}
	
	public MonoBehaviour[] hideOnDisable;
	
	private int _fading = 0;
	
	private bool fading {
		get {
			return _fading > 0;
		}
	}
	
	/// <summary>
	/// The button starts clickable only while logged in; logged-out players start with the
	/// dependent icons fully transparent, without a fade.
	/// </summary>
	protected override void Initialize() {
		disabled = !Facebook.loggedIn;
		if (!Facebook.loggedIn) {
			foreach (var mb in hideOnDisable) {
				HUDIcon icon = mb.gameObject.GetComponent<HUDIcon>();
				if (icon) {
					icon.alpha = 0;
				}
			}
		}
		
		Facebook.Subscribe(this);
	}

	protected override void OnClick() {
		// Disabled at once so repeated clicks start no second logout; only a login session change
		// enables it again.
		disabled = true;
		Facebook.Logout();
	}

	public void OnLogin () {
		// Stopping earlier fades keeps two session changes from competing over the same icon
		// alpha.
		StopAllCoroutines();
		StartCoroutine(OnSessionChange(true));
	}

	public void OnLogout() {
		StopAllCoroutines();
		StartCoroutine(OnSessionChange(false));
	}
	
	IEnumerator OnSessionChange(bool login) {
		// Reset because Fade coroutines stopped by StopAllCoroutines never reach their decrement.
		_fading = 0;
		foreach (var mb in hideOnDisable) {
			HUDIcon icon = mb.gameObject.GetComponent<HUDIcon>();
			if (icon) {
				float alpha = login ? 1f : 0f;
				LogoutButton.FadeInfo info = new LogoutButton.FadeInfo(icon, alpha, .4f);
				StartCoroutine("Fade", info);
			}
		}
		while (fading) yield return null;
		
		disabled = !login;
	}
	
	protected IEnumerator Fade (LogoutButton.FadeInfo info) {
		// StartCoroutine runs Fade up to its first yield immediately, so the counter is already
		// raised when OnSessionChange checks it.
		_fading++;
		float startingAlpha = info.subject.alpha;
		Timer t = new Timer(info.duration);
		while (t) {
			info.subject.alpha = Mathf.Lerp(startingAlpha, info.targetAlpha, t.progress);
			yield return null;
		}
		info.subject.alpha = info.targetAlpha;
		_fading--;
	}
}
