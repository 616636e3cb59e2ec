/*
 * Loads the scene that follows the current one as soon as this object starts.
 */
using UnityEngine;

public class LoadNextLevel : MonoBehaviour {
	
	void Start () {
		Utils.LoadScene(Application.loadedLevel + 1);
         }
}
