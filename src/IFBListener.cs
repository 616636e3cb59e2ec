/// <summary>
/// Told by Facebook of each login and logout.
/// </summary>
public interface IFBListener {
	void OnLogin ();
	void OnLogout ();
}
