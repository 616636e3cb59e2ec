/*
 * Holds the audio setting. It is read from encrypted prefs under "_audio" on first use and applied
 * to the sfx and music channels whenever it or the music toggle changes. Off mutes both channels.
 * On sets sfx to 1 and music to 1 or 0 by the music toggle, which is not saved.
 */
using UnityEngine;

public class GameSettings
{
	public enum AudioMode
	{
		on, off
	}

	public static AudioMode audioMode;
	
	private static bool musicEnabled = true;
	private static float musicVolume = 1f;

	static GameSettings ()
	{
		audioMode = (AudioMode) EncryptedPrefs.GetInt("_audio");
		ApplyAudio();
	}

	public static AudioMode ToggleAudio()
	{
		SetAudio((AudioMode) Utils.CycleEnum(audioMode));
		return audioMode;
	}

	public static void ToggleMusic()
	{
		musicEnabled = !musicEnabled;
		musicVolume = musicEnabled ? 1 : 0;
		ApplyAudio();
	}

	public static void SetAudio(AudioMode target)
	{
		audioMode = target;
		EncryptedPrefs.Set("_audio", ((int) audioMode).ToString());
		ApplyAudio();
	}

	private static void ApplyAudio()
	{
		Channel sfx = Channels.GetChannel("sfx");
		Channel music = Channels.GetChannel("music");

		switch (audioMode)
		{
		case AudioMode.on:
			Channels.SetVolumeForChannel(sfx, 1);
			Channels.SetVolumeForChannel(music, 1 * musicVolume);
			break;
		case AudioMode.off:
			Channels.SetVolumeForChannel(sfx, 0);
			Channels.SetVolumeForChannel(music, 0);
			break;
		}
	}
}
