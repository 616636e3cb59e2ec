using System.Collections;

/// <summary>
/// Asks the page for the current Facebook session; result is its user, or null when not logged in.
/// </summary>
public class FB_StatusRequest : Request<Person> {
	protected override IEnumerator Run () {
		yield return Coroutines.Run(AskPage("fb_status", null));
		result = ParsePerson(answer);
	}
}
