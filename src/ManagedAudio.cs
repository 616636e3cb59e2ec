using System.Collections.Generic;

using UnityEngine;

/// <summary>
/// The sound list of the game. Every AudioElement becomes a ManagedClip under its name when the
/// object wakes; the static lookup then serves those ids to the whole game.
/// </summary>
public class ManagedAudio : MonoBehaviour
{
	public List<AudioElement> audioElements = new List<AudioElement>();
	
	private static Dictionary<string, ManagedClip> clips = new Dictionary<string, ManagedClip>();
	
	void Awake()
	{
		foreach(AudioElement e in audioElements)
		{
			// CreateClip hands back the cached clip when this AudioClip was registered before.
			ManagedClip mc = ManagedClip.CreateClip(e.clip, e.baseVolume, e.basePitch);
			mc.minDistance = e.minDistance;
			mc.maxDistance = e.maxDistance;
			mc.dopplerLevel = e.dopplerLevel;
			mc.SetLimit(e.limit);
			clips[e.name] = mc;
		}
	}
	
	/// <summary>
	/// The clip registered under id, or null for an unknown id.
	/// </summary>
	public static ManagedClip GetClip(string id)
	{
		ManagedClip mc;
		clips.TryGetValue(id, out mc);
		return mc;
	}
	
	/// <summary>
	/// Called on each play of the named clip; no play counts are kept.
	/// </summary>
	public static void TrackClip(string clipName)
	{
	}
}
