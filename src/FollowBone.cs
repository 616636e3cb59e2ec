/*
 * Each LateUpdate, which runs after animation has posed the bone, copies the bone's position plus
 * offset and its rotation onto this object. Nothing moves while bone is null.
 */
using UnityEngine;

public class FollowBone : MonoBehaviour
{
	public Transform bone;

	private Transform trans;

	private Vector3 _offset = Vector3.zero;

	public Vector3 offset
	{
		get { return _offset; }
		set { _offset = value; }
	}

	private void Start ()
	{
		trans = transform;	
	}

	private void LateUpdate ()
	{
		if (bone != null)
		{
			trans.position = bone.position + offset;
			trans.rotation = bone.rotation;
		}
	}
}
