/*
 * Downloads a script from a path under the page address, inserts a callback into it and runs it in
 * the hosting web page. The routine finishes when the page calls OnScriptExecuted with the same
 * path. Downloaded texts and executed paths are cached statically across instances, so with
 * singleExecution a path runs once. A disabled required setting, a download error or an empty
 * script ends the routine early.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class JavascriptInitializer : Initializer
{
	public string path = "JS/";
	public bool singleExecution = true;

	public string[] requiresSettings;

	private static Dictionary<string, string> loaded = new Dictionary<string, string>();
	private static List<string> executed = new List<string>();

	protected WWW request;
	protected bool _finished = false;

	private string callback
	{
		get
		{
			// The page reaches this object by its name and sends the path back, which
			// OnScriptExecuted compares.
			return "GetUnity().SendMessage('" + gameObject.name + "', 'OnScriptExecuted', '" + path + "');";
		}
	}

	public override bool finished
	{
		get { return _finished; }
	}

	public override float progress
	{
		// Download only fills half; the rest waits for the page callback. A script cached by an
		// earlier instance is not downloaded again, so it counts as downloaded.
		get { return finished ? 1 : (request != null ? request.progress : (loaded.ContainsKey(path) ? 1 : 0)) * 0.5f; }
	}

	public override IEnumerator Initialize()
	{
		foreach (string s in requiresSettings)
		{
			if (!string.IsNullOrEmpty(s) && !(ExternalSettings.GetSetting(s)))
			{
				Debug.Log("[JS] - Required setting '" + s + "' was disabled.\nSkipping loading procedure for '" + path + "'.");
				_finished = true;
				yield break;
			}
		}

		if (singleExecution && executed.Contains(path))
		{
			Debug.Log("[JS] - script '" + path + "' already executed.");

			_finished = true;
			yield break;
		}
		
		if (!loaded.ContainsKey(path))
		{
			request = new WWW(Support.absoluteAddress + path);
			yield return request;
			
			if (string.IsNullOrEmpty(request.error))
			{
				loaded.Add(path, request.text);
			}
			else
			{
				Debug.LogError("[JS] - Error downloading from '" + path + "':\n" + request.error);
				yield break;
			}
		}
		
		if (string.IsNullOrEmpty(loaded[path]))
		{
			Debug.LogError("[JS] - Invalid script '" + path + "'.");
			
			// Dropping the empty entry makes a later instance download the path again instead of
			// reusing it.
			loaded.Remove(path);
			yield break;
		}
		
		string script = loaded[path].Replace("/*callback*/", callback);		
		
		Application.ExternalEval(script);

		if (!executed.Contains(path))
		{
			executed.Add(path);
		}
		
		while (!finished)
		{
			yield return null;
		}
	}
	
	public void OnScriptExecuted(string message)
	{
		Debug.Log("[JS] - Execution of '" + path + "' finished.");
		
		// Only a message carrying this instance's path marks it finished.
		if (message == path)
		{
			_finished = true;
		}
	}
}
