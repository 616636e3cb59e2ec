using UnityEngine;

/// <summary>
/// A camera shot aimed at a target. playing is true from OnStartMoving until duration has passed
/// or OnStopMoving is called.
/// </summary>
public class TargetedCameraScript : CameraScript
{
	public Transform target = null;
	/// <summary>
	/// Vector3.zero means no target position.
	/// </summary>
	public Vector3 targetPosition = Vector3.zero;
	public float duration = 2;

	private Timer playTimer = null;

	//------------------------------------------------------------------------
	public bool playing
	{
		get { return (bool)playTimer; }
	}

	//------------------------------------------------------------------------
	public override void OnStartMoving()
	{
		playTimer = new Timer(duration);
	}

	//------------------------------------------------------------------------
	public override void OnStopMoving()
	{
		playTimer = null;
	}
}
