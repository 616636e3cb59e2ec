/*
 * Holds serializable settings for one named clip: base volume, rolloff and pitch, min and max
 * distance, Doppler level and a limit.
 */
using UnityEngine;

[System.Serializable]
public class AudioElement
{
	public string name;
	public AudioClip clip;
	public bool expand;
	
	public float baseVolume = 1;
	public float baseRolloff = 0.1f;
	public float basePitch = 1;
	public float minDistance = 6;
	public float maxDistance = 15;
	public float dopplerLevel = 1;
	public int limit = -1;
}
