/*
 * Holds the static map of volume channels, starting with "music" and "sfx", and a global volume. A
 * clip set joins the first channel whose key occurs in its clip's name. Setting the global volume
 * or a channel volume makes the affected channels push fresh volumes to all their sources. Channel
 * fades run as coroutines that set the channel volume every frame.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

public class Channels
{
	static Dictionary<string, Channel> channelMap;
	static float _globalVolume = 1;
	
	static Channels()
	{
		channelMap = new Dictionary<string, Channel>();
		AddChannel("music");
		AddChannel("sfx");
	}
	
	public static float globalVolume
	{
		get {
			return _globalVolume;
		}
		set
		{
			_globalVolume = value;
			UpdateChannels();
		}
	}
	
	public static Channel GetChannel(string name)
	{
		// An unknown name throws from the dictionary indexer, unlike GetVolumeForChannel, which
		// logs and returns 0.
		return channelMap[name];
	}
	public static void AddChannel(string channel)
	{
		// Adding a name that is already present throws.
		channelMap.Add(channel, new ChannelData(channel));
	}
	public static Channel GetChannelFromClipName(string name)
	{
		foreach(KeyValuePair<string, Channel> ch in channelMap)
		{
			// This is a substring match, so "sfx_hit" joins "sfx"; a name holding several keys
			// goes to whichever channel the dictionary enumerates first.
			if(name.IndexOf(ch.Key) >= 0)
			{
				return ch.Value;
			}
		}
		UnityEngine.Debug.LogError(name+"  is not recognized as Audio channel");
		return null;
	}
	/// <summary>
	/// Clips with a null AudioClip or a name of no channel get no channel, so later channel lookups
	/// on them would hit a null channel.
	/// </summary>
	public static void Register(ManagedAudioSet mc)
	{
		if(mc.clip != null)
		{
			Channel chan = GetChannelFromClipName(mc.clip.name);
			if(chan != null)
				chan.Add(mc);
			mc.channel = chan;
		}
	}
	
	public static void Unregister(ManagedAudioSet mc)
	{
		if(mc.channel != null)
		{
			mc.channel.Remove(mc);
		}
	}
	
	public static Dictionary<string, Channel>.KeyCollection GetChannelNames()
	{
		return channelMap.Keys;
	}
	
	public static float VolumeForClip(ManagedAudioSet mc, float desired)
	{
		// Example: global 0.5, channel 0.8 and desired 1 give a source volume of 0.4.
		return globalVolume * mc.channel.masterVolume * desired;
	}
	
	public static void SetVolumeForChannel(string channel, float volume)
	{
		Channel chan = channelMap[channel];
		SetVolumeForChannel(chan, volume);
	}
	
	public static void SetVolumeForChannel(Channel c, float volume)
	{
		c.masterVolume = volume;
		c.Update();
	}
	
	public static float GetVolumeForChannel(string channel)
	{
		if(!channelMap.ContainsKey(channel))
		{
			Debug.Log("Channel '"+channel+"' does not exist!");
			return 0;
		}
		return channelMap[channel].masterVolume;
	}
	
	public static void FadeVolumeForChannel(string channel, float toVolume, float duration)
	{
		Channel c = channelMap[channel];
		Coroutines.Run(FadeChannel(c, toVolume, duration));
	}
	
	static IEnumerator FadeChannel(Channel c, float toVolume, float duration)
	{
		Timer t = new Timer(duration, true);
		// The start volume is captured once, and the last call after the loop lands exactly on
		// toVolume.
		float src = c.masterVolume;
		while(t)
		{
			SetVolumeForChannel(c, Mathf.Lerp(src, toVolume, t.progress));
			yield return null;
		}
		SetVolumeForChannel(c, toVolume);
	}
	
	public static void Update(ManagedAudioSet mas)
	{
		mas.channel.Update(mas);
	}
	
	static void UpdateChannels()
	{
		foreach(Channel chan in channelMap.Values)
		{
			chan.Update();
		}
	}
}
