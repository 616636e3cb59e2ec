using System.Collections.Generic;

using UnityEngine;

/// <summary>
/// A clip with the sources it plays on, as a Channel sees it. ManagedClip implements it.
/// </summary>
public interface ManagedAudioSet
{
	AudioClip clip { get; }
	
	Channel channel { get; set; }
	
	float desiredVolume { get; }
	
	List<AudioSource> sources { get; }
}
