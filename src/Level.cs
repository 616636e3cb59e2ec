/*
 * Serializable description of one selectable level: its 2D element names and textures, the scene
 * to load, an optional required opponent, and an animated offset and alpha. subtext translates
 * subtextID with a translator fetched on first use.
 */
using System;
using UnityEngine;

[Serializable]
public class Level {

	public Texture2D icon;
	public Texture2D loadingBG;
	public string buttonElement;
	public string lockElement;
	public string subTextElement;
	public string levelToLoad;
	public string subtextID;
	public string requiresOpponentID = string.Empty;

	public Vector2 offset;
	public float alpha;

	private Translator _translator;

	public string subtext {
		get { return translator.Translate(subtextID); }
	}

	private Translator translator {
		get {
			if (_translator == null) {
				_translator = Localization.GetTranslator("localization");
			}
			return _translator;
		}
	}
}
