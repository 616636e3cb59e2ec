/// <summary>
/// Receives the enable and disable events that Enabler passes on.
/// </summary>
public interface EnableCallbacks
{
	void OnEnable();
	
	void OnDisable();
}
