/*
 * Plays every listed sound at this object's position each time any collider enters the trigger.
 */
using UnityEngine;

public class PlaySoundOnTriggerEnter : MonoBehaviour {
	public string[] sounds;
	
	private void OnTriggerEnter(Collider c) {
		foreach(string s in sounds) {
			Debug.Log("Playing " + s);
			ManagedAudio.GetClip(s).PlayOnce(transform.position);
		}
	}
}
