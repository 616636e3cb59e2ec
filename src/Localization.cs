using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Translation tables downloaded from the web root, one file per table named after it. Each line
/// of a table is <c>key=value</c>.
/// </summary>
public static class Localization
{
	public static string language = "en";
	
	static Dictionary<string, Translator> translators = new Dictionary<string, Translator>();
	
	/// <summary>
	/// Returns the table's translator at once; the first request for a table starts its download,
	/// and the translator is filled in when it arrives (see WaitForTranslator).
	/// </summary>
	public static Translator GetTranslator(string table)
	{
		Translator t;
		if (!translators.TryGetValue(table, out t))
		{
			t = new Translator();
			translators.Add(table, t);
			Coroutines.Run(Load(table, t));
		}
		return t;
	}
	
	static IEnumerator Load(string table, Translator t)
	{
		WWW www = new WWW(Support.absoluteAddress + table);
		yield return www;
		
		if (string.IsNullOrEmpty(www.error))
		{
			foreach (string line in www.text.Split('\n'))
			{
				int i = line.IndexOf('=');
				if (i > 0)
				{
					t.Set(line.Substring(0, i).Trim(), line.Substring(i + 1).TrimEnd('\r'));
				}
			}
		}
		else
		{
			// The translator stays empty and so answers every key with the key itself.
			Debug.LogError("Error loading translation table '" + table + "':\n" + www.error);
		}
		t.loaded = true;
	}
	
	/// <summary>
	/// Ends once every requested table has been downloaded.
	/// </summary>
	public static Coroutine WaitForTranslator()
	{
		return Coroutines.Run(Wait());
	}
	
	static IEnumerator Wait()
	{
		bool loaded = false;
		while (!loaded)
		{
			loaded = true;
			foreach (Translator t in translators.Values)
			{
				if (!t.loaded)
					loaded = false;
			}
			if (!loaded)
				yield return null;
		}
	}
}
