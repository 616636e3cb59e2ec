/*
 * Drives the camera from two animated transforms: it sits at cameraNode, looks toward targetNode,
 * and has the ObjectFading component on the same object handle anything between them. The field of
 * view is a fixed inspector value.
 */
using UnityEngine;

//------------------------------------------------------------------------
public class CameraCharacterAnimated : CameraScript
{
	public Transform cameraNode = null;
	public Transform targetNode = null;
	private	ObjectFading ctrl = null;
	public	float	fieldOfView = 45;
	
	//------------------------------------------------------------------------
	void Start()
	{
		// Requires ObjectFading on this object, because GetPositionAndLookVector uses ctrl without
		// a null check.
		ctrl = GetComponent<ObjectFading>();
	}

	//------------------------------------------------------------------------
	public override void GetPositionAndLookVector(ref Vector3 pos, ref Vector3 fwd, ref Vector3 up)
	{
		pos = cameraNode.position;
		fwd = targetNode.position - cameraNode.position;
		up = cameraNode.forward; // this is the way it should be to make rolling proper
		ctrl.DoOcclusion(pos,targetNode.position);
	}

	//------------------------------------------------------------------------
	public override void GetFieldOfView(ref float fov)
	{
		fov = fieldOfView;
	}

}
