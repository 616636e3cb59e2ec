/*
 * Downloads a list of script texts into a static cache keyed by identifier while initialization
 * runs. Progress is the fraction of list entries handled so far. All instances share the cache,
 * the list of downloads in flight and the loading flag, so an instance that starts during
 * another's load waits and then processes its own list. Other code reads a cached text with
 * GetScript, or waits on WaitUntilReady or WaitForScript.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ExternalJavascript : Initializer
{
	/// <summary>
	/// Identifiers whose download is in flight; a second request for one of them waits for its text
	/// instead of downloading it again.
	/// </summary>
	private static List<string> loading = new List<string>();

	private static Dictionary<string, string> scripts = new Dictionary<string, string>();

	[Serializable]
	public class Script
	{
		public string identifier;
		public string path;
	}

	public List<Script> scriptsToLoad = new List<Script>();

	private static bool isLoading = false;
	private float _progress = 0;

	public override bool finished
	{
		get { return !isLoading; }
	}

	public override float progress
	{
		get { return _progress; }
	}

	public override IEnumerator Initialize()
	{
		// The flag is static, so a second instance waits for the running load, then loads its own
		// list.
		if (isLoading)
		{
			yield return WaitUntilReady();
			yield return StartCoroutine(Initialize());
		}
		else
		{
			isLoading = true;
			_progress = 0;

			int total = scriptsToLoad.Count;

			// Entries are removed from the front, so the list is empty afterward. Cached
			// identifiers are skipped but still count: with 4 entries, progress goes 0.25, 0.5,
			// 0.75, 1.
			while (scriptsToLoad.Count > 0)
			{
				Script s = scriptsToLoad[0];

				if (!(scripts.ContainsKey(s.identifier)))
				{
					yield return Coroutines.Run(LoadScript(s.identifier, GetAddress(s.path)));
				}

				scriptsToLoad.RemoveAt(0);
				_progress = ((float) (total - scriptsToLoad.Count)) / total;
			}

			_progress = 1;
			isLoading = false;
		}
	}

	/// <summary>
	/// When the download fails, nothing is cached and the identifier still leaves the in-flight
	/// list.
	/// </summary>
	static IEnumerator LoadScript(string identifier, string address)
	{
		if (loading.Contains(identifier))
		{
			yield return WaitForScript(identifier);
		}
		else
		{
			loading.Add(identifier);
			Debug.Log("Downloading script:" + "\n" + address);

			WWW www = new WWW(address);
			yield return www;

			if (string.IsNullOrEmpty(www.error))
			{
				Debug.Log("Script loaded from '" + address + "'." + "\n" + www.text);
				scripts.Add(identifier, www.text);
			}
			else
			{
				Debug.LogError("Error loading script from '" + address + "'." + "\n" + www.error);
			}

			loading.Remove(identifier);
		}
	}

	public static string GetAddress(string path)
	{
		// When running in the editor, use the absolute path instead
		if (Application.platform == RuntimePlatform.OSXEditor || Application.platform == RuntimePlatform.WindowsEditor)
		{
			return Support.absoluteAddress + path;
		}

		return path;
	}

	/// <summary>
	/// Returns null, with a warning, for an identifier that was never loaded or whose download
	/// failed.
	/// </summary>
	public static string GetScript(string identifier)
	{
		if (scripts.ContainsKey(identifier))
		{
			return scripts[identifier];
		}

		Debug.LogWarning("Script '" + identifier + "' not loaded.");

		return null;
	}

	public static Coroutine WaitUntilReady()
	{
		return Coroutines.Run(Wait());
	}

	static IEnumerator Wait()
	{
		while (isLoading)
		{
			yield return null;
		}
	}

	public static Coroutine WaitForScript(string identifier)
	{
		return Coroutines.Run(WaitScript(identifier));
	}

	static IEnumerator WaitScript(string id)
	{
		while (!scripts.ContainsKey(id))
		{
			yield return null;
		}
	}
}
