/*
 * Copies an animated node's pose to the camera: position from cameraNode, looking along its
 * negative right axis, with its up axis as up.
 */
using UnityEngine;

//------------------------------------------------------------------------
public class CameraFollowAnimation : CameraScript
{
	public Transform cameraNode = null;
	
	//------------------------------------------------------------------------
	public override void GetPositionAndLookVector(ref Vector3 pos, ref Vector3 fwd, ref Vector3 up)
	{
		pos = cameraNode.position;
		fwd = -cameraNode.right;
		up = cameraNode.up;
	}

}
