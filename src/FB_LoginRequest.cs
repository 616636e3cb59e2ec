using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Has the page show its login dialog with the given texts; result is the user who logged in, or
/// null when the dialog was cancelled.
/// </summary>
public class FB_LoginRequest : Request<Person> {
	private string title;
	private string connect;
	private string cancel;

	public FB_LoginRequest (string title, string connect, string cancel) {
		this.title = title;
		this.connect = connect;
		this.cancel = cancel;
	}

	protected override IEnumerator Run () {
		Dictionary<string,string> values = new Dictionary<string,string>();
		values.Add("title", title);
		values.Add("connect", connect);
		values.Add("cancel", cancel);
		yield return Coroutines.Run(AskPage("fb_login", values));
		result = ParsePerson(answer);
	}
}
