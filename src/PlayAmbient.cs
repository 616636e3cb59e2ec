/*
 * Waits startAfterSeconds, then loops the named clip, either at the listener or on this object.
 */
using System.Collections;
using UnityEngine;

public class PlayAmbient : MonoBehaviour
{
	public string soundID;
	ManagedClip sound;
	
	public float startAfterSeconds;
	
	public bool playAtListener;
	
	void Start()
	{
		sound = ManagedAudio.GetClip(soundID);
		StartCoroutine("PlayOffset");
	}
	
	IEnumerator PlayOffset()
	{
		yield return new WaitForSeconds(startAfterSeconds);
		// Passing no object makes the clip place its source on the listener's object.
		if(playAtListener)
			sound.PlayLooping();
		else
			sound.PlayLooping(gameObject);
	}
}
