using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Static gateway to the Facebook session; every call does nothing when the setting turns Facebook
/// off.
/// </summary>
public static class Facebook {
	public enum PostResult {
		NONE,
		SUCCESS,
		NO_SESSION,
		SERVER_ERROR,
		UNKNOWN_ERROR
	}
	
	private static Translator translator;
	private static PostResult _postResult = PostResult.NONE;
	private static System.Collections.Generic.List<IFBListener> listeners = new System.Collections.Generic.List<IFBListener>();

	private static Person _user = null;
	/// <summary>
	/// Counter instead of flag, so overlapping requests each hold busy until they finish.
	/// </summary>
	private static int _busy = 0;

	public static bool useFacebook {
		get {
			return ExternalSettings.GetSetting("setting_facebook");
		}
	}

	public static PostResult postResult {
		get {
			return _postResult;
		}
	}

	public static Person user {
		get {
			return _user;
		}
	}

	public static bool loggedIn {
		get {
			return user != null;
		}
	}

	public static bool busy {
		get {
			return _busy > 0;
		}
	}
	
	public static void Subscribe (IFBListener listener) {
		if (!listeners.Contains(listener)) {
			listeners.Add(listener);
		}
	}
	
	public static void OnExternalLogout () {
		// Runs only on the page side when the SDK is loaded; the local session is dropped no
		// matter what.
		Application.ExternalEval("if (typeof(FB) != 'undefined') FB.logout();");
		_user = null;
		
		foreach (IFBListener listener in listeners) {
			listener.OnLogout();
		}
	}

	/// <summary>
	/// Check if the user is logged in with Facebook.
	/// </summary>
	public static Coroutine CheckStatus () {
		return CheckStatus(false);
	}

	/// <summary>
	/// Check if the user is logged in with Facebook, and try to log him in if he's not.
	/// </summary>
	/// <param name="loginOnFail">Whether we should login if he's not or skip that step.</param>
	public static Coroutine CheckStatus (bool loginOnFail) {
		return Coroutines.Run(CheckStatusImpl(loginOnFail));
	}
	
	private static IEnumerator CheckStatusImpl (bool loginOnFail) {
		if (!useFacebook) { yield break; }
		
		_busy++;
		FB_StatusRequest req = new FB_StatusRequest();
		yield return req.Start();
		_user = req.result;
		
		if (loggedIn) {
			Debug.Log("[FB] - Found an active Facebook session.\n" + user);
			
			// Facebook was successful, so we can read the scores from it.
			PrefsRequest prefs = new PrefsRequest(user.id);
			yield return prefs.Start();
			string newPrefs = prefs.result;
			
			// An empty answer keeps the local prefs, so a new account does not wipe existing
			// progress.
			if (!String.IsNullOrEmpty(newPrefs)) {
				Debug.Log("[FB] - Setting new prefs.\n"+newPrefs);
				EncryptedPrefs.SetData(newPrefs);
			}
			
			foreach (IFBListener listener in listeners) {
				listener.OnLogin();
			}
		} else if (loginOnFail) {
			// busy stays raised across the nested login, which adds its own increment.
			yield return Login();
		}
		
		_busy--;
	}
	
	/// <summary>
	/// Ask the user to login using Facebook. If he does, his preferences will be retrieved.
	/// </summary>
	public static Coroutine Login () {
		return Coroutines.Run(LoginImpl());
	}
	
	private static IEnumerator LoginImpl () {
		// Returns early without touching _busy, so only started requests are counted.
		if (loggedIn || !useFacebook) { yield break; }
		
		_busy++;
		if (translator == null) {
			translator = Localization.GetTranslator("localization");
			yield return Localization.WaitForTranslator();		
		}
		
		// The login popup does not work in fullscreen, so fullscreen is left first.
		if(Screen.fullScreen){ //Fullscreen breaks the facebook popup
			Screen.fullScreen = false;
		}
		
		FB_LoginRequest login = new FB_LoginRequest(translator.Translate("html_logonToFB"), translator.Translate("html_connect"), translator.Translate("html_cancel"));
		yield return login.Start();
		_user = login.result;
		
		if (loggedIn) {
			Debug.Log("[FB] - Logged in to Facebook\n" + user);
			
			// Facebook was successful, so we can read the scores from it.
			PrefsRequest req = new PrefsRequest(user.id);
			yield return req.Start();
			string newPrefs = req.result;
			
			if (!String.IsNullOrEmpty(newPrefs)) {
				Debug.Log("[FB] - Setting new prefs.\n"+newPrefs);
				EncryptedPrefs.SetData(newPrefs);
			}
			
			foreach (IFBListener listener in listeners) {
				listener.OnLogin();
			}
		}
		
		_busy--;
	}

	/// <summary>
	/// Ask the user to logout from Facebook.
	/// </summary>
	public static Coroutine Logout () {
		return Coroutines.Run(LogoutImpl());
	}
	
	private static IEnumerator LogoutImpl () {
		if (!useFacebook) { yield break; }
		
		_busy++;
		Debug.Log("[FB] - Starting logout");
		
		FB_LogoutRequest logout = new FB_LogoutRequest();
		yield return logout.Start();
		Debug.Log(logout.result ? "[FB] - Loggged out" : "[FB] - Logout failed");
		// Listeners hear about a logout only on success; on failure the user stays set.
		if (logout.result) {
			_user = null;
			
			foreach (IFBListener listener in listeners) {
				listener.OnLogout();
			}
		}
		_busy--;
	}

	/// <summary>
	/// Post achievement of a new score.
	/// </summary>
	/// <param name="score">Player's new score.</param>
	/// <param name="levelId">Current level.</param>
	public static Coroutine Post (int score, int levelId) {
		return Coroutines.Run(PostImpl(score, levelId));
	}
	
	private static IEnumerator PostImpl (int score, int levelId) {
		if (!useFacebook || !loggedIn) { yield break; }
		
		_busy++;
		FB_PostRequest post = new FB_PostRequest(score, levelId, user.id, Localization.language);
		yield return post.Start();
		_postResult = post.result;
		_busy--;
	}

	/// <summary>
	/// Upload the Player's preferences to the server.
	/// </summary>
	/// <param name="score">Player's new high-score.</param>
	/// <param name="levelId">Current level.</param>
	/// <param name="prefs">Encoded preferences from <c>EncryptedPrefs.cs</c>.</param>
	public static Coroutine Upload (int score, int levelId, string prefs) {
		return Coroutines.Run(UploadImpl(score, levelId, prefs));
	}
	
	private static IEnumerator UploadImpl (int score, int levelId, string prefs) {
		// An empty user id is sent when nobody is logged in, so the save still happens for
		// anonymous players.
		var userId = loggedIn ? user.id : string.Empty;
		SaveRequest req = new SaveRequest(score, levelId, userId, prefs);
		yield return req.Start();
		if (req.result) {
			Debug.Log("[FB] - Uploading succeeded");
		}
	}
}
