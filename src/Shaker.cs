using UnityEngine;

// Make this able to be added as a component, and only be a proper singleton
public class Shaker : MonoBehaviour
{
	static Shaker _instance = null;
	/// <summary>
	/// Created on first access. OnDisable clears the reference, so the next access creates a new
	/// object.
	/// </summary>
	public static Shaker instance
	{
		get
		{
			// If we don't have an instance, make one
			if (_instance == null)
			{
				GameObject go = new GameObject("Shaker");
				_instance = (Shaker)go.AddComponent(typeof(Shaker));
			}
			
			// Return instance
			return _instance;
		}
	}

	void OnDisable() { _instance = null; }
	
	void ShakeAll(float power, Vector3 location, float fallOffDistance)
	{
		// Get all things that implement the Shakable interface
		object[] list = FindObjectsOfType(typeof(MonoBehaviour));
		foreach (MonoBehaviour item in list)
		{
			if (item is Shakable)
			{
				// Get the shake target and power falloff
				Shakable target = (Shakable)item;
				// Linear falloff. Power 2 at distance 5 with falloff 10 gives 2 × (1 − 0.5) = 1.
				// At or beyond the falloff distance the result is 0 and the target is skipped.
				float targetPower = power * (1 - Mathf.Clamp((location - item.transform.position).magnitude / fallOffDistance, 0, 1));

				// Only shake if we are close enough
				if (targetPower > 0) target.Shake(targetPower);
			}
		}
	}

	public static void Shake(float power, Vector3 location, float fallOffDistance)
	{ instance.ShakeAll(power, location, fallOffDistance); }
}
