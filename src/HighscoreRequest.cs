using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Reads a stage's best scores from the server, highest first, at most count of them. result is
/// empty when there are none or the call failed.
/// </summary>
public class HighscoreRequest : Request<List<ScoreEntry>> {
	private int levelId;
	private int count;

	public HighscoreRequest (int levelId, int count) {
		this.levelId = levelId;
		this.count = count;
		result = new List<ScoreEntry>();
	}

	protected override IEnumerator Run () {
		Dictionary<string,string> parameters = new Dictionary<string,string>();
		parameters.Add("level", levelId.ToString());
		parameters.Add("count", count.ToString());
		yield return Coroutines.Run(AskServer("server/highscores", parameters));
		if (answer == null) { yield break; }

		// One entry a line: id, name, first name, picture URL and score, separated by tabs.
		foreach (string line in answer.Split('\n')) {
			int tab = line.LastIndexOf('\t');
			if (tab < 0) { continue; }
			Person player = ParsePerson(line.Substring(0, tab));
			int score;
			if (player != null && int.TryParse(line.Substring(tab + 1).Trim(), out score)) {
				result.Add(new ScoreEntry(player, score));
			}
		}
	}
}
