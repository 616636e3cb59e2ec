/*
 * Copies the target's world position and rotation each frame; with no target it stays where it is.
 */
using UnityEngine;

public class Follower : MonoBehaviour
{
	public Transform followTransform;
	
	private Transform trans;
	void Start()
	{
		trans = transform;
	}
	
	void Update()
	{
		if(followTransform)
		{
			trans.position = followTransform.position;
			trans.rotation = followTransform.rotation;
		}
	}
}
