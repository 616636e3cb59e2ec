using UnityEngine;

/// <summary>
/// A volume channel such as "music" or "sfx", as Channels keeps them. ChannelData implements it.
/// </summary>
public interface Channel
{
	float masterVolume { get; set; }
	
	void Add(ManagedAudioSet clip);
	
	void Remove(ManagedAudioSet clip);
	
	/// <summary>
	/// Reapplies the volume to every live source of every clip on the channel.
	/// </summary>
	void Update();
	
	void Update(ManagedAudioSet mas);
	
	Coroutine FadeSingleSource(ManagedAudioSet mas, AudioSource aus, float tgt, float duration);
}
