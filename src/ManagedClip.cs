/*
 * Wraps each AudioClip in one cached object that creates, tracks and cleans up the AudioSources
 * playing it. CreateClip returns the cached wrapper or builds a new one, which registers with its
 * volume channel and with a shared Enabler. Each play puts a source on a given object, on the
 * listener's object, on a temporary object at a position, or on a temporary follower. The source
 * is recorded in sources along with a matching persistent flag. One-shot plays start a coroutine
 * that untracks and destroys the source once it stops.
 */
using System.Collections.Generic;

using UnityEngine;

public class ManagedClip : EnableCallbacks, ManagedAudioSet
{
	/// <summary>
	/// This field is never assigned here, so it stays 0; the defaults are copied only when a clip
	/// is constructed.
	/// </summary>
	public static float defaultDopplerLevel;
	public static float defaultMinDistance = 6;
	public static float defaultMaxDistance = 16;
	
	private static AudioListener listener;
	private static Dictionary<AudioClip, ManagedClip> _clips;
	
	static Enabler _enabler;
	
	public float minDistance;
	public float maxDistance;
	public float dopplerLevel;
	
	private List<AudioSource> _sources;
	/// <summary>
	/// This list runs parallel to _sources: entry i tells whether source i was made persistent, so
	/// every add and remove touches both lists at the same index.
	/// </summary>
	private List<bool> continuous;
	private AudioClip _clip;
	private Channel _channel;
	/// <summary>
	/// A negative limit means no cap; 0 blocks every new source.
	/// </summary>
	private int _limit = -1;
	private float volume = 1;
	private float pitch = 1;
	
	private ManagedClip() {}
	
	private ManagedClip(AudioClip c, float vol, float pit)
	{
		_clip = c;
		volume = vol;
		pitch = pit;
		
		minDistance = defaultMinDistance;
		maxDistance = defaultMaxDistance;
		dopplerLevel = defaultDopplerLevel;
		
		_sources = new List<AudioSource>();
		continuous = new List<bool>();
		enabler.Add(this);
		Channels.Register(this);
	}
	
	public int concurrencyLimit {
		get {
			return _limit;
		}
		set {
			_limit = value;
		}
	}
	
	static Enabler enabler {
		get {
			if(_enabler == null)
			{
				GameObject enablerObject = new GameObject("Enabler");
				_enabler = enablerObject.AddComponent<Enabler>();
			}
			return _enabler;
		}
	}
	
	public List<AudioSource> sources {
		get {
			return _sources;
		}
	}
	
	public float desiredVolume
	{
		get { 
			return volume;
		}
		set { 
			volume = value;
			// This needs a registered channel; the new volume reaches all live sources at once.
			Channels.Update(this);
		}
	}
	
	public Channel channel {
		get
		{ 
			return _channel;
		}
		set {_channel = value;}
	}
	
	public AudioClip clip {
		get { return _clip; }
	}
	
	public bool isRunning
	{
		get {
			if(_sources == null || (_sources.Count == 0) )
				return false;
			
			foreach(AudioSource aus in _sources)
			{
				if( (aus != null) && (aus.isPlaying) )
					return true;
			}
			
			return false;
		}
	}
	
	public static Dictionary<AudioClip, ManagedClip> allClips
	{
		get { 
			if(_clips == null)
			{
				_clips = new Dictionary<AudioClip, ManagedClip>();
			}
			return _clips;
		}
	}
	
	public static ManagedClip CreateClip(AudioClip clip)
	{
		return CreateClip(clip, 1, 1);
	}
	
	public static ManagedClip CreateClip(AudioClip clip, float vol)
	{
		return CreateClip(clip, vol, 1);
	}
	
	public static ManagedClip CreateClip(AudioClip clip, float vol, float pit)
	{
		// A cached clip is returned as is, so vol and pit are ignored: CreateClip(c, 0.5f) after
		// CreateClip(c) keeps volume 1.
		if(allClips.ContainsKey(clip))
		{
			ManagedClip m = allClips[clip];
			m.CleanSources();
			return m;
		}
		else
		{
			ManagedClip mc = new ManagedClip(clip, vol, pit);
			allClips.Add(clip, mc);
			return mc;
		}
	}
	
	void CleanSources()
	{
		// Destroyed sources are gathered first because removing from the list inside the foreach
		// would throw.
		List<AudioSource> cleanUp = new List<AudioSource>();
		foreach(AudioSource src in sources)
		{
			if(!src)
			{
				cleanUp.Add (src);
			}
		}
		foreach(AudioSource src in cleanUp)
		{
			int index = sources.IndexOf(src);
			sources.RemoveAt(index);
			continuous.RemoveAt(index);
		}
	}
	
	public void OnEnable()
	{
		
	}
	
	public void OnDisable()
	{
		// Only persistent sources are kept, in their order; the rest are dropped from tracking
		// without being destroyed.
		List<AudioSource> cached = new List<AudioSource>();
		for(int i = 0; i < sources.Count; i++)
		{
			if(continuous[i])
				cached.Add(sources[i]);
		}
		sources.Clear();
		continuous.Clear();
		foreach(AudioSource src in cached)
		{
			sources.Add(src);
			continuous.Add(true);
		}
	}
	
	
	private bool SetupSource()
	{
		// The limit counts every tracked source, including loops and finished ones not yet
		// cleaned: with a limit of 2 and two tracked, the next play returns null.
		if(_limit >= 0 && sources.Count >= _limit)
			return false;
		
		if(listener == null || !listener)
		{
			listener = (AudioListener)GameObject.FindObjectOfType(typeof(AudioListener));
		}
		return true;
	}
	
	AudioSource CreateSource(Vector3 where, float volume, float pitch, bool persistent)
	{
		if(!SetupSource())
			return null;

		GameObject audioDummy = new GameObject("temp_audio");
		audioDummy.transform.position = where;
		
		return MakeSourceForObject(audioDummy, volume, pitch, persistent, false);
	}
	
	AudioSource CreateSource(GameObject where, float volume, float pitch, bool persistent, bool selfcontained)
	{
		if(!SetupSource())
			return null;

		if(where == null)
		{
			// With no object given, the source goes on the listener's object; with no listener,
			// nothing plays.
			if(listener != null)
			{
				where = listener.gameObject;
			}
			else
			{
				return null;
			}
		}
		return MakeSourceForObject(where, volume, pitch, persistent, selfcontained);
	}
	
	AudioSource MakeSourceForObject(GameObject where, float volume, float pitch, bool persistent, bool selfcontained)
	{
		GameObject sourceObject = where;
		
		if(selfcontained)
		{
			// The source goes on a separate object that follows the target, so cleanup can destroy
			// that object instead of the target.
			GameObject audioDummy = new GameObject("temp_audio");
			audioDummy.transform.position = where.transform.position;
			Follower f = audioDummy.AddComponent<Follower>();
			f.followTransform = where.transform;
			sourceObject = audioDummy;
		}
		
		AudioSource audioS = (AudioSource)sourceObject.AddComponent(typeof(AudioSource));
		
		// The per-call volume holds only until the channel next recomputes volumes, which then
		// uses desiredVolume instead.
		audioS.volume = Channels.VolumeForClip(this, volume);
		audioS.pitch = pitch;
		
		audioS.minDistance = minDistance;
		audioS.maxDistance = maxDistance;
		audioS.dopplerLevel = dopplerLevel;
		
		audioS.clip = clip;
		
		audioS.playOnAwake = false;
		
		if(persistent)
		{
			// This marks the host object to survive scene loads; the persistent flag also keeps
			// the source through OnDisable.
			GameObject.DontDestroyOnLoad(where);
		}
		
		sources.Add(audioS);
		continuous.Add(persistent);
		
		return audioS;
	}
	
	
	System.Collections.IEnumerator CleanupAfterPlay(AudioSource src)
	{
		// The wait ends once the source is destroyed (e.g. with its object on a scene load) or has
		// stopped playing.
		while(src && src.isPlaying)
		{
			yield return null;
		}
		CleanUp(src);
	}
	
	System.Collections.IEnumerator CleanupObjectAfterPlay(AudioSource src)
	{
		while(src && src.isPlaying)
		{
			yield return null;
		}
		
		CleanUp(src);
		GameObject.Destroy(src.gameObject);
	}
	
	public void SetLimit(int limit)
	{
		_limit = limit;
	}
	
	
	public AudioSource PlayOnce()
	{
		return PlayOnce(null, volume, pitch, false);
	}
	
	public AudioSource PlayOnce(float volume)
	{
		return PlayOnce(null, volume, pitch, false);
	}
	
	public AudioSource PlayOnce(float volume, float pitch)
	{
		return PlayOnce(null, volume, pitch, false);
		
	}
	
	public AudioSource PlayOnce(GameObject where, float volume)
	{
		return PlayOnce(where, volume, pitch, false);
	}
	
	public AudioSource PlayOnce(GameObject where)
	{
		return PlayOnce(where, volume, pitch, false);
	}
	
	public AudioSource PlayOnce(GameObject where, bool selfcontained)
	{
		return PlayOnce(where, volume, pitch, selfcontained);
	}
	
	public AudioSource PlayOnce(GameObject where, float volume, float pitch, bool selfcontained)
	{
		AudioSource cont = CreateSource(where, volume, pitch, false, selfcontained);
		if(cont != null)
		{
			cont.Play();
			// Self-contained sources lose their whole follower object after playing; others lose
			// only the component.
			if(selfcontained)
				Coroutines.Run(CleanupObjectAfterPlay(cont));
			else
				Coroutines.Run(CleanupAfterPlay(cont));
			ManagedAudio.TrackClip(cont.clip.name);
		}
		return cont;
	}
	
	public AudioSource PlayOnce(Vector3 pos, float volume)
	{
		return PlayOnce(pos, volume, pitch);
	}
	public AudioSource PlayOnce(Vector3 pos)
	{
		return PlayOnce(pos, volume, pitch);
	}
	/// <summary>
	/// The temporary object made for a position is destroyed along with the source once playback
	/// ends.
	/// </summary>
	public AudioSource PlayOnce(Vector3 pos, float volume, float pitch)
	{
		AudioSource cont = CreateSource(pos, volume, pitch, false);
		if(cont != null)
		{
			cont.Play();
			Coroutines.Run(CleanupObjectAfterPlay(cont));
			ManagedAudio.TrackClip(cont.clip.name);
		}
		return cont;
	}
	
	public AudioSource PlayLooping()
	{
		return PlayLooping(null, false);
	}
	public AudioSource PlayLooping(bool persistent)
	{
		return PlayLooping(null, persistent);
	}
	public AudioSource PlayLooping(GameObject where)
	{
		return PlayLooping(where, false);
	}
	public AudioSource PlayLooping(GameObject where, bool persistent)
	{
		// Looping sources get no cleanup coroutine, so they stay tracked and count toward the
		// limit until CleanUp is called or they are pruned.
		AudioSource audio = CreateSource(where, volume, pitch, persistent, false);
		if(audio != null)
		{
			audio.loop = true;
			audio.Play();
			ManagedAudio.TrackClip(audio.clip.name);
		}
		return audio;
	}
	
	public void CleanUp(AudioSource aus)
	{
		if(aus)
		{
			int i = sources.IndexOf(aus);
			if(i >= 0)
			{
				sources.RemoveAt(i);
				continuous.RemoveAt(i);
			}
			// Only the component is destroyed; its GameObject remains.
			GameObject.Destroy(aus);
		}
	}
	
	public Coroutine FadeVolumeFor(AudioSource aus, float to, float duration)
	{
		// The target is a factor relative to the clip's combined volume, so 0.5 fades to half of
		// it.
		return channel.FadeSingleSource(this, aus, to, duration);
	}
}
