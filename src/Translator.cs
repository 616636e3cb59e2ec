using System.Collections.Generic;

/// <summary>
/// Key to localized text for one table, filled in by Localization.
/// </summary>
public class Translator
{
	/// <summary>
	/// The token in a text that TranslateReplace fills in.
	/// </summary>
	public const string placeholder = "{0}";
	
	Dictionary<string, string> texts = new Dictionary<string, string>();
	
	internal bool loaded;
	
	internal void Set(string key, string text)
	{
		texts[key] = text;
	}
	
	/// <summary>
	/// An unknown key is returned as it is, so the result is never null.
	/// </summary>
	public string Translate(string key)
	{
		string text;
		if (key != null && texts.TryGetValue(key, out text))
			return text;
		return key ?? string.Empty;
	}
	
	public string TranslateReplace(string key, string value)
	{
		return Translate(key).Replace(placeholder, value);
	}
}
