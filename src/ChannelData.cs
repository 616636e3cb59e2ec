/*
 * Keeps one named volume channel: the managed clip sets in it and a master volume. Every source
 * volume it writes is the product of the global volume, this channel's master volume and the set's
 * desired volume. During a fade that product is also multiplied by a fade factor. Update pushes
 * the plain product to every live source, while FadeSingleSource runs a coroutine that lerps the
 * factor each frame.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;


public class ChannelData : Channel
{
	public List<ManagedAudioSet> clips;
	private string _name = string.Empty;
	private float volume;
	
	public ChannelData(string n)
	{
		_name = n;
		clips = new List<ManagedAudioSet>();
		masterVolume = 1;
	}
	
	public float masterVolume {
		get
		{
			return volume;
		}
		set
		{
			volume = value;
		}
	}
	
	public string name 
	{
		get {
			return _name;
		}
	}
	
	public ManagedAudioSet this[int index] 
	{
		get {
			return clips[index];
		}
	}
	
	public int Count {
		get {
			return clips.Count;
		}
	}
	
	public void Add(ManagedAudioSet clip)
	{
		clips.Add(clip);
	}
	
	public void Remove(ManagedAudioSet clip)
	{
		clips.Remove(clip);
	}
	
	public Coroutine FadeSingleSource(ManagedAudioSet mas, AudioSource aus, float tgt, float duration)
	{
		
		float src = 0;
		
		if(aus)
		{
			// The source's volume holds the global, channel and clip volumes; the fade's factor is
			// relative to them.
			float whole = Channels.globalVolume * masterVolume * mas.desiredVolume;
			// Example: global 1, master 0.5 and desired 0.8 give 0.4, so a source at 0.2 starts
			// fading from factor 0.5; a zero product starts from 0.
			src = whole > 0 ? aus.volume / whole : 0;
		}
		else
		{
			return null;
		}
		
		return Coroutines.Run(Fade(mas, aus, src, tgt, duration));
		
	}
	
	public Coroutine FadeSingleSource(ManagedAudioSet mas, AudioSource aus, float src, float tgt, float duration)
	{
		return Coroutines.Run(Fade(mas, aus, src, tgt, duration));
	}
	
	
	
	IEnumerator Fade(ManagedAudioSet mas, AudioSource aus, float src, float tgt, float duration)
	{
		Timer timer = new Timer(duration);
		while(timer)
		{
			if(aus)
			{
				// The product is recomputed each frame, so changes to global, channel or clip
				// volume during a fade apply at once; a destroyed source ends the fade.
				aus.volume = Channels.globalVolume * masterVolume * mas.desiredVolume * Mathf.Lerp(src, tgt, timer.progress);
			}
			else
			{
				yield break;
			}
			yield return null;
		}
		
		if(aus)
		{
			aus.volume = Channels.globalVolume * masterVolume * mas.desiredVolume * tgt;
		}
	}
	
	public void Update(ManagedAudioSet mas)
	{
		foreach(AudioSource source in mas.sources)
		{
			if(source)
				source.volume = Channels.globalVolume * masterVolume * mas.desiredVolume;
		}
	}
	
	public void Update()
	{
		foreach(ManagedAudioSet mas in clips)
		{
			Update(mas);
		}
	}
}
