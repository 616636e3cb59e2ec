using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Asks the hosting page once for its parameters ("a=1&amp;b=2"), on the first wait, and keeps them
/// for the whole session. The answer object is its own persistent host, since Support creates this
/// from a static initializer; it is made on the first wait, when a scene is running.
/// </summary>
public class ParameterGetter {
	public Dictionary<string,string> parameters = new Dictionary<string,string>();

	private PageAnswer host;
	private bool asked;
	private bool received;

	private ParameterGetter () {}

	public static ParameterGetter Create () {
		return new ParameterGetter();
	}

	public Coroutine WaitForParameters () {
		if (!asked) {
			asked = true;
			host = PageAnswer.Create("ParameterGetter");
			host.StartCoroutine(Receive());
			// The page answers by calling SendMessage('ParameterGetter', 'OnAnswer', parameters).
			Application.ExternalCall("GetParameters", host.gameObject.name, "OnAnswer");
		}
		return Coroutines.Run(Wait());
	}

	IEnumerator Wait () {
		while (!received) {
			yield return null;
		}
	}

	IEnumerator Receive () {
		while (!host.answered) {
			yield return null;
		}
		string answer = host.answer ?? string.Empty;
		foreach (string pair in answer.TrimStart('?').Split('&')) {
			if (pair.Length == 0) { continue; }
			int eq = pair.IndexOf('=');
			string key = eq >= 0 ? pair.Substring(0, eq) : pair;
			string value = eq >= 0 ? pair.Substring(eq + 1) : string.Empty;
			parameters[Uri.UnescapeDataString(key)] = Uri.UnescapeDataString(value.Replace('+', ' '));
		}
		Debug.Log("[Page] - Parameters received: " + answer);
		received = true;
	}
}
