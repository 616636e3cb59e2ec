using UnityEngine;

/// <summary>
/// Shakes the camera sideways and up and down in the view plane, through GetPositionOffset. Each
/// shake starts at its power (in world units) and fades linearly to zero over its duration. A new
/// shake replaces the one running.
/// </summary>
public class CameraShaker : AdditiveCameraScript, Shakable
{
	public float defaultDuration = 0.5f;
	/// <summary>
	/// New random jolts per second at speed 1.
	/// </summary>
	public float joltsPerSecond = 30;

	private float power = 0;
	private float speed = 1;
	private Timer timer = null;
	private Vector2 jolt = Vector2.zero;
	private float timeToNextJolt = 0;

	//------------------------------------------------------------------------
	public void Shake(float power)
	{
		Debug.Log("CameraShaker: shake " + power);
		Shake(power, 1, defaultDuration);
	}

	//------------------------------------------------------------------------
	/// <summary>
	/// speed scales how fast the jolts change (1 is joltsPerSecond); duration is how long the shake
	/// takes to fade out.
	/// </summary>
	public void Shake(float power, float speed, float duration)
	{
		this.power = power;
		this.speed = speed;
		timer = new Timer(duration);
	}

	//------------------------------------------------------------------------
	public override void GetPositionOffset(ref Vector3 offset, Vector3 fwd, Vector3 up)
	{
		if( !(bool)timer )
			return;

		timeToNextJolt -= Time.deltaTime * speed;
		if( timeToNextJolt <= 0 )
		{
			timeToNextJolt = 1 / joltsPerSecond;
			jolt = new Vector2(Random.Range(-1f, 1f), Random.Range(-1f, 1f));
		}

		Vector3 right = Vector3.Cross(up, fwd).normalized;
		float amplitude = power * (1 - timer.progress);
		offset = offset + (right * jolt.x + up.normalized * jolt.y) * amplitude;
	}
}
