using UnityEngine;

public class ConstructEnabler : MonoBehaviour {

	public Construct constructToEnable;
	
	// Use this for initialization
	void Start () {
		// Turns on a construct placed in the scene without going through Select.
		constructToEnable.enabled = true;
	}
}
