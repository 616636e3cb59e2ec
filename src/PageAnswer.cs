using UnityEngine;

/// <summary>
/// A named object the hosting page answers through SendMessage(name, "OnAnswer", text). It lives
/// across scene loads, so an answer that arrives during a load still finds it.
/// </summary>
public class PageAnswer : MonoBehaviour {
	private bool _answered;
	private string _answer;

	public static PageAnswer Create (string name) {
		GameObject go = new GameObject(name);
		DontDestroyOnLoad(go);
		return go.AddComponent<PageAnswer>();
	}

	public bool answered {
		get {
			return _answered;
		}
	}

	public string answer {
		get {
			return _answer;
		}
	}

	/// <summary>
	/// The object and method for the page to answer, as JavaScript arguments: 'name', 'OnAnswer'.
	/// </summary>
	public string callback {
		get {
			return "'" + gameObject.name + "', 'OnAnswer'";
		}
	}

	void OnAnswer (string message) {
		_answer = message;
		_answered = true;
	}
}
