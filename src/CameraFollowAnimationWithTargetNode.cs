/*
 * Places the camera at cameraNode and aims it at targetNode, keeping world up; the look vector is
 * the raw, unnormalized offset between them.
 */
using UnityEngine;

//------------------------------------------------------------------------
public class CameraFollowAnimationWithTargetNode : CameraScript
{
	public Transform cameraNode = null;
	public Transform targetNode = null;
	
	//------------------------------------------------------------------------
	public override void GetPositionAndLookVector(ref Vector3 pos, ref Vector3 fwd, ref Vector3 up)
	{
		pos = cameraNode.position;
		fwd = targetNode.position - cameraNode.position;
		up = Vector3.up;
	}

}
