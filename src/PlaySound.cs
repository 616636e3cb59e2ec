/*
 * Plays one randomly picked sound from soundIDs once at start, on `source` or on this object. An
 * empty list only logs.
 */
using UnityEngine;

public class PlaySound : MonoBehaviour
{
	public string[] soundIDs;
	public GameObject source;

	// Use this for initialization
	void Start ()
	{
		if (source == null)
			source = gameObject;

		if (soundIDs == null || soundIDs.Length == 0)
		{
			Debug.Log("No sounds", this);
			return;
		}

		ManagedAudio.GetClip(Utils.PickRandom(soundIDs)).PlayOnce(source);
	}


}
