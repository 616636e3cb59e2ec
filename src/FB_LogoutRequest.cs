using System.Collections;

/// <summary>
/// Ends the Facebook session through the page; result is true once the page reports it ended.
/// </summary>
public class FB_LogoutRequest : Request<bool> {
	protected override IEnumerator Run () {
		yield return Coroutines.Run(AskPage("fb_logout", null));
		result = answer == "true";
	}
}
