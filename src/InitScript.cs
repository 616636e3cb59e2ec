/*
 * In the scene named "_Init", loads the next scene by index; in any other scene, destroys the
 * assigned camera object.
 */
using UnityEngine;

public class InitScript : MonoBehaviour {

	public GameObject cam;

	void Awake () {
		if (Application.loadedLevelName == "_Init")
		{
			Debug.Log (this + " LOAD LEVEL " + (Application.loadedLevel + 1));
			Utils.LoadScene(Application.loadedLevel + 1);
		}
		else
		{
			Destroy(cam);
		}
	}
}
