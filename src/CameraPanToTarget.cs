/*
 * Moves the camera from the origin transform to the destination transform over duration with
 * smoothstep easing, optionally blending field of view from startFov to destFov. OnStartMoving
 * snapshots both poses and starts the PanToTarget coroutine, which re-reads the transforms each
 * frame so moving anchors are tracked; OnStopMoving halts it. GetPositionAndLookVector and
 * GetFieldOfView only report the current values, aiming at target when one is set.
 */
using UnityEngine;
using System.Collections;

//------------------------------------------------------------------------
public class CameraPanToTarget : TargetedCameraScript
{	
	public bool forceWorldUp	= false;
	public bool zoom			= false;
	public Transform origin = null;
	public Transform destination = null;
	public float startFov	= 60;
	public float destFov	= 60;
	
	protected Vector3 startPosition;
	protected Vector3 destPosition;
	protected Vector3 currentPosition;
	protected Quaternion startRotation;
	protected Quaternion destRotation;
	protected Quaternion currentRotation;
	
	private float currentFov;
	
	[HideInInspector]
	public bool panning;

	//------------------------------------------------------------------------
	public override void OnStartMoving()
	{
		// obtain settings from the transforms:
		base.OnStartMoving();
		
		startPosition = origin.position;
		startRotation = origin.rotation;
		
		// Without a destination the pan collapses to a static shot at origin.
		if( destination == null )
		{
			destPosition = startPosition;
			destRotation = startRotation;
		}
		else
		{
			destPosition = destination.position;
			destRotation = destination.rotation;
		}
		
		currentFov = startFov;
		currentPosition = startPosition;
		currentRotation = startRotation;
		
		StartCoroutine("PanToTarget");
	}
	
	//------------------------------------------------------------------------
	public override void OnStopMoving()
	{
		base.OnStopMoving();
		StopCoroutine("PanToTarget");
	}
	
	//------------------------------------------------------------------------
	IEnumerator PanToTarget()
	{
		currentPosition = startPosition;
		currentRotation = startRotation;
		currentFov = startFov;	
		
		if( destination != null )
		{
			Timer	timer = new Timer(duration);
			while( (bool)timer )
			{			
				startPosition = origin.transform.position;
				startRotation = origin.transform.rotation;
		
				destPosition = destination.transform.position;
				destRotation = destination.transform.rotation;
		
				// interpolate position and rotation
				float	ease = Mathf.SmoothStep(0,1,timer.progress);
				// Smoothstep makes motion start and end slowly: progress 0.5 gives ease 0.5, and
				// progress 0.25 gives 0.15625.
				currentPosition = Vector3.Lerp(startPosition,destPosition,ease);
				currentRotation = Quaternion.Lerp(startRotation,destRotation,ease);
				// Without zoom, currentFov stays at startFov for the whole pan.
				if( zoom ) currentFov = Mathf.Lerp(startFov, destFov, ease);
				
				yield return null;
			}
		    
		}
		else
		{
			yield return null;
		}
	}
	
	//------------------------------------------------------------------------
	public override void GetPositionAndLookVector(ref Vector3 pos, ref Vector3 forward, ref Vector3 up)
	{
		pos = currentPosition;
		
		if( target != null )
		{
			// A set target overrides the interpolated rotation, so only position comes from the
			// pan.
			forward = (target.position - currentPosition).normalized;
		}
		else 
		{
			forward = currentRotation*Vector3.forward;
		}
		
		up = Vector3.up;
	}
	
	//------------------------------------------------------------------------
	public override void GetFieldOfView(ref float fov)
	{
		fov = currentFov;
	}
}
