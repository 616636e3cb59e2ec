using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Posts a score to the user's Facebook feed through the page. The page answers with the name of a
/// Facebook.PostResult; anything else is UNKNOWN_ERROR.
/// </summary>
public class FB_PostRequest : Request<Facebook.PostResult> {
	private int score;
	private int levelId;
	private string userId;
	private string language;

	public FB_PostRequest (int score, int levelId, string userId, string language) {
		this.score = score;
		this.levelId = levelId;
		this.userId = userId;
		this.language = language;
		result = Facebook.PostResult.UNKNOWN_ERROR;
	}

	protected override IEnumerator Run () {
		Dictionary<string,string> values = new Dictionary<string,string>();
		values.Add("score", score.ToString());
		values.Add("level", levelId.ToString());
		values.Add("user", userId);
		values.Add("language", language);
		yield return Coroutines.Run(AskPage("fb_post", values));

		Facebook.PostResult r;
		if (answer != null && Enum.TryParse(answer, out r) && r != Facebook.PostResult.NONE) {
			result = r;
		} else {
			result = Facebook.PostResult.UNKNOWN_ERROR;
		}
	}
}
