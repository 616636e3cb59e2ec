// Stand-in for the engine: sound. Sources keep a play position that advances each frame; nothing is heard.
namespace UnityEngine
{
	public class AudioClip : Object
	{
		public float length;

		/// <summary>Host: a clip of the given name and length in seconds.</summary>
		public AudioClip(string name, float length)
		{
			this.name = name;
			this.length = length;
		}
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1f;
		public float pitch = 1f;
		public bool loop;
		public bool playOnAwake = true;
		public float minDistance = 1f;
		public float maxDistance = 500f;
		public float dopplerLevel = 1f;
		/// <summary>The play position in seconds.</summary>
		public float time;
		bool playing;

		public bool isPlaying { get { return playing; } }

		internal override void EngineAwake()
		{
			if (playOnAwake && clip != null)
				Play();
		}

		public void Play()
		{
			time = 0f;
			playing = clip != null;
			if (playing) Debug.Log("[Audio] play " + clip.name + (loop ? " (loop)" : ""));
		}

		public void Stop()
		{
			playing = false;
			time = 0f;
		}

		/// <summary>Moves the play position by dt * pitch; at the clip's end it wraps when looping, else stops.</summary>
		internal override void EngineFrame(float dt)
		{
			if (!playing)
				return;
			if (clip == null)
			{
				Stop();
				return;
			}
			time += dt * Mathf.Abs(pitch);
			if (time >= clip.length)
			{
				if (loop && clip.length > 0f)
					time = time % clip.length;
				else
				{
					playing = false;
					time = 0f;
				}
			}
		}
	}

	public class AudioListener : Behaviour
	{
	}
}
