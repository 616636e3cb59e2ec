using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Reads the prefs the server keeps for a user; result is empty when it has none or the call failed.
/// </summary>
public class PrefsRequest : Request<string> {
	private string userId;

	public PrefsRequest (string userId) {
		this.userId = userId;
		result = string.Empty;
	}

	protected override IEnumerator Run () {
		Dictionary<string,string> parameters = new Dictionary<string,string>();
		parameters.Add("user", userId);
		yield return Coroutines.Run(AskServer("server/prefs", parameters));
		result = answer ?? string.Empty;
	}
}
