using System.Collections;

using UnityEngine;

/// <summary>
/// The music player. Plays one ManagedAudio music id at a time as a looping source on this object
/// and fades between ids.
/// </summary>
public class Music : MonoBehaviour
{
	private string currentId;
	private ManagedClip currentClip;
	private AudioSource currentSource;
	/// <summary>
	/// The level set by Fade, relative to the clip's own volume. New music fades in to it.
	/// </summary>
	private float volume = 1;
	
	/// <summary>
	/// Starts the music id, fading it in over fadeIn seconds while the old music fades out over
	/// fadeOut seconds. An id that is already playing keeps playing.
	/// </summary>
	public void CrossFadeMusic(string id, float fadeIn, float fadeOut)
	{
		if(id == currentId && currentSource)
			return;
		
		if(currentSource)
			StartCoroutine(FadeOutAndStop(currentClip, currentSource, fadeOut));
		
		currentId = id;
		currentClip = ManagedAudio.GetClip(id);
		// Persistent, so the source keeps following the channel volumes across level loads.
		currentSource = currentClip.PlayLooping(gameObject, true);
		if(currentSource)
		{
			currentSource.volume = 0;
			currentClip.FadeVolumeFor(currentSource, volume, fadeIn);
		}
	}
	
	public void FadeOutAll(float duration)
	{
		if(currentSource)
			StartCoroutine(FadeOutAndStop(currentClip, currentSource, duration));
		
		currentId = null;
		currentClip = null;
		currentSource = null;
	}
	
	/// <summary>
	/// Fades the playing music to volume, which also holds for music started later.
	/// </summary>
	public void Fade(float volume, float duration)
	{
		this.volume = volume;
		if(currentSource)
			currentClip.FadeVolumeFor(currentSource, volume, duration);
	}
	
	IEnumerator FadeOutAndStop(ManagedClip clip, AudioSource source, float duration)
	{
		yield return clip.FadeVolumeFor(source, 0, duration);
		clip.CleanUp(source);
	}
}
