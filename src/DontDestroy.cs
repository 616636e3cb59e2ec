using UnityEngine;

/// <summary>
/// Used for GUI / Music Instances that shouldn't be destroyed between level loads.
/// MAKE SURE IT DOESN'T DOUBLE APPEAR!
/// </summary>
public class DontDestroy : MonoBehaviour
{
	/// <summary>
	/// Keeps this object across level loads; each load of a scene holding it adds another copy.
	/// </summary>
	void Start()
	{
		DontDestroyOnLoad(gameObject);
	}
}
