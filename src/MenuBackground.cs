using UnityEngine;

public class MenuBackground : MonoBehaviour {

	// Use this for initialization
	void Awake () 
	{
		// The count includes this object. A copy that arrives with a later scene destroys itself,
		// so the first one survives scene loads.
		if (GameObject.FindGameObjectsWithTag("MenuBackground").Length > 1)
			Object.Destroy(gameObject);
		else 
			Object.DontDestroyOnLoad(gameObject);
	}

	// Update is called once per frame
	void Update () {
		// Removed as soon as a match has started.
		if (GameObject.FindGameObjectsWithTag("MatchStructure").Length > 0)
			Destroy(gameObject);
			
	}

	public HUDIcon background;

}
