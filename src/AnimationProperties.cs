using UnityEngine;

/// <summary>
/// Fade times for the character's animation clips, by clip name. Clips not listed use
/// defaultFadeInTime.
/// </summary>
public class AnimationProperties : MonoBehaviour
{
	[System.Serializable]
	public class ClipFade
	{
		public string clipName;
		public float fadeInTime = 0.3f;
	}
	
	public float defaultFadeInTime = 0.3f;
	public ClipFade[] clipFades;
	
	/// <summary>
	/// The fade time of the first entry named clipName, else the default.
	/// </summary>
	public float GetFadeInTime(string clipName)
	{
		foreach(ClipFade c in clipFades)
		{
			if(c.clipName == clipName)
				return c.fadeInTime;
		}
		return defaultFadeInTime;
	}
}
