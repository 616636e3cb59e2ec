using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

/// <summary>
/// A question put to the hosting page or to the game's server. Start runs it; result holds the
/// answer once the returned coroutine has ended.
/// </summary>
public abstract class Request<T> {
	public T result;

	private static int count = 0;

	/// <summary>
	/// The raw answer of the last AskPage or AskServer; null when none came.
	/// </summary>
	protected string answer;

	public Coroutine Start () {
		return Coroutines.Run(Run());
	}

	protected abstract IEnumerator Run ();

	/// <summary>
	/// Fills the cached page script <paramref name="scriptId"/> (ExternalJavascript) and runs it in
	/// the page: /*callback*/ becomes the answering object and method, each /*key*/ its value as
	/// JavaScript string text. Waits until the page answers through SendMessage.
	/// </summary>
	protected IEnumerator AskPage (string scriptId, Dictionary<string,string> values) {
		answer = null;
		string script = ExternalJavascript.GetScript(scriptId);
		if (script == null) { yield break; }

		PageAnswer receiver = PageAnswer.Create(GetType().Name + "_" + (++count));
		script = script.Replace("/*callback*/", receiver.callback);
		if (values != null) {
			foreach (var kvp in values) {
				script = script.Replace("/*" + kvp.Key + "*/", EscapeJS(kvp.Value));
			}
		}
		Application.ExternalEval(script);

		while (!receiver.answered) {
			yield return null;
		}
		answer = receiver.answer;
		GameObject.Destroy(receiver.gameObject);
	}

	/// <summary>
	/// Calls <paramref name="script"/> on the game's server with the parameters as query, signed
	/// by hash = Support.GetHash(all values in order, unescaped). The answer is the response text,
	/// or null on an error.
	/// </summary>
	protected IEnumerator AskServer (string script, Dictionary<string,string> parameters) {
		answer = null;
		StringBuilder data = new StringBuilder();
		foreach (var kvp in parameters) {
			data.Append(kvp.Value);
		}
		string url = Support.absoluteAddress + script + Support.MakeQuery(parameters) + "&hash=" + Support.GetHash(data.ToString());

		WWW www = new WWW(url);
		yield return www;

		if (string.IsNullOrEmpty(www.error)) {
			answer = www.text;
		} else {
			Debug.LogError("[Server] - Error calling '" + script + "':\n" + www.error);
		}
	}

	/// <summary>
	/// A user as the page and the server send one: id, name, first name and picture URL separated
	/// by tabs. Empty text means nobody.
	/// </summary>
	protected static Person ParsePerson (string text) {
		if (string.IsNullOrEmpty(text)) { return null; }
		string[] fields = text.Split('\t');
		if (fields.Length < 4 || fields[0].Length == 0) { return null; }
		Person p = Person.Create(fields[0], fields[1], fields[2], fields[3]);
		p.LoadPicture();
		return p;
	}

	static string EscapeJS (string s) {
		return (s ?? string.Empty).Replace("\\", "\\\\").Replace("'", "\\'").Replace("\n", "\\n").Replace("\r", "\\r");
	}
}
