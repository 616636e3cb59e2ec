/*
 * Holds the camera at this object's position, aiming at the target transform, a stored
 * targetPosition, or its own forward.
 */
using UnityEngine;

//------------------------------------------------------------------------
public class CameraFixedSpot : TargetedCameraScript
{
	public bool forceWorldUp	= false;
	
	//------------------------------------------------------------------------
	public override void GetPositionAndLookVector(ref Vector3 pos, ref Vector3 fwd, ref Vector3 up)
	{
		pos = transform.position;
		if( target != null ) targetPosition = target.position;
		// A target point at the world origin counts as none and falls back to transform.forward.
		if( targetPosition != Vector3.zero )
		{
			fwd = (targetPosition - pos).normalized;
		}
		else
		{
			fwd = transform.forward;
		}
		if( forceWorldUp )
			up = Vector3.up;
		else
			up = transform.up;
	}
}
