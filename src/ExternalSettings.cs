/*
 * Loads the translator for translatorSubject and waits for it. Only then does it publish itself as
 * the static instance, so GetSetting can read boolean flags from the translated values.
 */
using UnityEngine;
using System.Collections;

public class ExternalSettings : Initializer
{
	static ExternalSettings instance;
	
	public string translatorSubject = "localization";
	private Translator translator;
	
	bool _finished;
	public override bool finished { get { return _finished; } }
	
	public override IEnumerator Initialize()
	{
		DontDestroyOnLoad(gameObject);
		
		translator = Localization.GetTranslator(translatorSubject);
		yield return Localization.WaitForTranslator();
		
		instance = this;
		_finished = true;
	}
	
	public static bool GetSetting(string key)
	{
		if(instance == null)
		{
			Debug.LogWarning("Settings not ready!");
			return false;
		}
		else
		{
			Translator t = instance.translator;
			// A key reads as true only when its translation is "1" or "true" in any letter case.
			return t.Translate(key) == "1" || t.Translate(key).ToLower() == "true";
		}
	}
}
