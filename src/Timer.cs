using UnityEngine;

/// <summary>
/// Counts down a number of seconds from its creation, in scaled game time or, when realtime, in
/// real time (so it runs while Time.timeScale is 0). True while time remains; a null Timer is
/// false.
/// </summary>
public class Timer
{
	float start;
	float duration;
	bool realtime;
	
	public Timer(float seconds) : this(seconds, false)
	{
	}
	
	public Timer(float seconds, bool realtime)
	{
		this.duration = seconds;
		this.realtime = realtime;
		start = now;
	}
	
	float now
	{
		get { return realtime ? Time.realtimeSinceStartup : Time.time; }
	}
	
	/// <summary>
	/// Elapsed time over the duration, not clamped, so it passes 1 once expired. A zero duration
	/// gives 1.
	/// </summary>
	public float progress
	{
		get { return duration > 0 ? (now - start) / duration : 1; }
	}
	
	public bool expired
	{
		get { return now - start >= duration; }
	}
	
	public static implicit operator bool(Timer t)
	{
		return t != null && !t.expired;
	}
}
