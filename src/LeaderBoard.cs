/*
 * Draws a high-score table for the last chosen level with immediate-mode GUI, but only while
 * Facebook.useFacebook is set. Start builds the text styles and the rank format, then runs
 * GetScores, which requests the scores and cross-fades the loading text into the list. OnGUI draws
 * the background, the alternating row bars and the title, then either the loading text, a
 * no-scores message or one row per score. Every colour passes through FadedColor, so the whole
 * table follows guiAlpha. guiAlpha starts at 0 and changes only through FadeIn and FadeOut.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using ApplicationUtils;

public class LeaderBoard : MonoBehaviour {

	public int guiDepth = 1;
	public GUIStyle textStyle;
	public int leaderboardLength = 10;
	public int fontSize_title = 14;
	public int fontSize_entry = 10;

	public Color leaderBoardBgColor = Color.black;
	public Color[] leaderBoardEntryBg = new Color[] { Color.black, Color.gray };

	private GUIStyle titleStyle;
	private GUIStyle entryStyle;
	private List<ScoreEntry> scores = new List<ScoreEntry>();
	private bool scoresLoaded;
	/// <summary>
	/// Alpha of the score area alone. GetScores drives it, separately from the whole-table
	/// guiAlpha.
	/// </summary>
	private float scoresAlpha = 1;
	private string rankFormat;
	private Translator translator;

	/// <summary>
	/// Holds the arguments for Fade, because a coroutine started by name takes a single parameter.
	/// </summary>
	private struct FadeInfo
	{
		public float duration;
		public float targetAlpha;

		public FadeInfo(float duration, float targetAlpha)
		{
			this.duration = duration;
			this.targetAlpha = targetAlpha;
		}
	}
	/// <summary>
	/// Whole-table alpha. It stays 0, so nothing shows, until FadeIn runs.
	/// </summary>
	private float guiAlpha;

	private Texture2D _plainWhite;
	/// <summary>
	/// One white pixel, created on first use. It is stretched and tinted through GUI.color to draw
	/// solid boxes.
	/// </summary>
	private Texture2D plainWhite
	{
		get
		{
			if (_plainWhite == null)
			{
				_plainWhite = new Texture2D(1, 1, TextureFormat.ARGB32, false);
				_plainWhite.SetPixel(0, 0, Color.white);
				_plainWhite.Apply();
			}
			return _plainWhite;
		}
	}

	private IEnumerator Start()
	{
		titleStyle = new GUIStyle(textStyle);
		titleStyle.fontSize = fontSize_title;

		entryStyle = new GUIStyle(textStyle);
		entryStyle.fontSize = fontSize_entry;

		SetRankFormat();

		StartCoroutine(GetScores());

		translator = Localization.GetTranslator("localization");
		yield return Localization.WaitForTranslator();

		// The component stays enabled only when Facebook.useFacebook is set, and OnGUI also turns
		// itself off if the flag is cleared later.
		enabled = Facebook.useFacebook;
	}

	private void OnGUI()
	{
		if (!Facebook.useFacebook)
		{
			enabled = false;
			return;
		}
		GUI.depth = guiDepth;
		GUI.color = FadedColor(Color.white);

		Rect table = Master2D.Rectangle("LEADERBOARD_TABLE");

		Rect title = Master2D.Rectangle("LEADERBOARD_TITLE");
		Rect entryRect = Master2D.Rectangle("LEADERBOARD_ROW");
		float entryRectHeight = entryRect.height;
		
		Color oldColor = GUI.color;
		GUI.color = FadedColor(leaderBoardBgColor);
		GUI.DrawTexture(table, plainWhite);
		GUI.color = oldColor;

		for (int i = 0; i < leaderboardLength; i++)
		{
			oldColor = GUI.color;
			// Row bars cycle through leaderBoardEntryBg. With the two default colours, rows 0, 2
			// and 4 are black and rows 1, 3 and 5 are gray. Bars are drawn for all
			// leaderboardLength rows even when fewer scores come back.
			int bgIndex = (i % leaderBoardEntryBg.Length);
			GUI.color = FadedColor(leaderBoardEntryBg[bgIndex]);
			GUI.DrawTexture(entryRect, plainWhite);
			GUI.color = oldColor;

			entryRect.y += entryRectHeight;
		}

		GUI.Label(title, translator.Translate("leaderboard_title"), titleStyle);

		oldColor = GUI.color;
		// The score area's opacity is scoresAlpha multiplied by guiAlpha through FadedColor.
		GUI.color = FadedColor(new Color(1, 1, 1, scoresAlpha));
		if (scoresLoaded)
		{
			if(scores.Count > 0)
			{
				Rect rank = Master2D.Rectangle("LEADERBOARD_RANK");
				Rect picture = Master2D.Rectangle("LEADERBOARD_PICTURE");
				Rect name = Master2D.Rectangle("LEADERBOARD_NAME");
				Rect highscore = Master2D.Rectangle("LEADERBOARD_SCORE");
				for (int i = 0; i < scores.Count; i++)
				{
					GUI.DrawTexture(picture, scores[i].player.picture);
					GUI.Label(name, scores[i].player.name, entryStyle);
					
					// All labels share entryStyle, so its alignment is saved and restored around
					// each centred or right-aligned label.
					TextAnchor align = entryStyle.alignment;
					entryStyle.alignment = TextAnchor.MiddleCenter;
					GUI.Label(rank, (i + 1).ToString(rankFormat), entryStyle);
					entryStyle.alignment = TextAnchor.MiddleRight;
					GUI.Label(highscore, scores[i].score.ToString(), entryStyle);
					entryStyle.alignment = align;

					// Each row's rectangles move down by the height of one row bar, so the text
					// lines up with the bars drawn above.
					rank.y += entryRectHeight;
					picture.y += entryRectHeight;
					name.y += entryRectHeight;
					highscore.y += entryRectHeight;
				}
			}
			else
			{
				TextAnchor align = entryStyle.alignment;
				entryStyle.alignment = TextAnchor.MiddleCenter;
				GUI.Label(table, translator.Translate("leaderboard_noscores"), entryStyle);
				entryStyle.alignment = align;
			}
		}
		else
		{
			TextAnchor align = entryStyle.alignment;
			entryStyle.alignment = TextAnchor.MiddleCenter;
			GUI.Label(table, translator.Translate("leaderboard_loading"), entryStyle);
			entryStyle.alignment = align;
		}
		GUI.color = oldColor;
	}

	/// <summary>
	/// Builds a zero-padding format with as many digits as leaderboardLength has. For 10 the format
	/// is "00", so rank 1 prints as "01".
	/// </summary>
	private void SetRankFormat()
	{
		rankFormat = string.Empty;
		string strLength = leaderboardLength.ToString();
		for (int i = 0, e = strLength.Length; i < e; i++)
		{
			rankFormat += "0";
		}
	}

	private IEnumerator GetScores()
	{
		// Skips the request when scores are already loaded or the flag is off.
		if (scoresLoaded || !Facebook.useFacebook)
		{
			yield break;
		}

		HighscoreRequest req = new HighscoreRequest(LevelSelection.lastLevelId, leaderboardLength);
		yield return req.Start();
		// scores is filled before the fade-out, but OnGUI keeps showing the loading text until
		// scoresLoaded flips at alpha 0 below.
		scores = req.result;

		// The loading text fades out, the flag switches while nothing is visible, and then the
		// list fades in. Each step uses a Timer of this duration.
		const float duration = 0.25f;
		Timer t = new Timer(duration);
		while (t)
		{
			scoresAlpha = Mathf.Lerp(1, 0, t.progress);
			yield return null;
		}
		scoresAlpha = 0;
		scoresLoaded = true;
		t = new Timer(duration);
		while (t)
		{
			scoresAlpha = Mathf.Lerp(0, 1, t.progress);
			yield return null;
		}
		scoresAlpha = 1;
	}

	public Coroutine FadeIn(float duration)
	{
		// Fade is started by name so StopCoroutine can cancel a fade that is still running. The
		// new fade starts from whatever guiAlpha the old one left.
		StopCoroutine("Fade");
		return StartCoroutine("Fade", new FadeInfo(duration, 1f));
	}

	public Coroutine FadeOut(float duration)
	{
		StopCoroutine("Fade");
		return StartCoroutine("Fade", new FadeInfo(duration, 0f));
	}

	private IEnumerator Fade(FadeInfo info)
	{
		// Starting from the current value lets a fade that is reversed halfway carry on smoothly
		// instead of jumping.
		float from = guiAlpha;
		Timer t = new Timer(info.duration);
		while (t)
		{
			guiAlpha = Mathf.Lerp(from, info.targetAlpha, t.progress);
			yield return null;
		}
		guiAlpha = info.targetAlpha;
	}

	private Color FadedColor(Color c)
	{
		// Only alpha is scaled. For example, gray at alpha 1 with guiAlpha 0.5 draws at alpha 0.5.
		c.a *= guiAlpha;
		return c;
	}
}
