using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Saves a score and the prefs on the server; result is true when the server answered OK.
/// </summary>
public class SaveRequest : Request<bool> {
	private int score;
	private int levelId;
	private string userId;
	private string prefs;

	public SaveRequest (int score, int levelId, string userId, string prefs) {
		this.score = score;
		this.levelId = levelId;
		this.userId = userId;
		this.prefs = prefs;
	}

	protected override IEnumerator Run () {
		Dictionary<string,string> parameters = new Dictionary<string,string>();
		parameters.Add("user", userId);
		parameters.Add("level", levelId.ToString());
		parameters.Add("score", score.ToString());
		parameters.Add("prefs", prefs);
		yield return Coroutines.Run(AskServer("server/save", parameters));
		result = answer == "OK";
	}
}
