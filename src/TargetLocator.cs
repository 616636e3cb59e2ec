/*
 * Returns the Transform assigned for a named body location on a character, such as chest or head.
 */
using UnityEngine;

public class TargetLocator : MonoBehaviour
{
	public enum Location
	{
		root,
		chest,
		wrist,
		neck,
		ankle,
		head,
		above,
		setByProjectile,
	}
	
	public Transform root;
	public Transform chest;
	public Transform wrist;
	public Transform neck;
	public Transform ankle;
	public Transform head;
	public Transform above;
	
	public Transform GetTarget(Location location)
	{
		// Root is the fallback for setByProjectile and for values outside the enum; an unassigned
		// field returns null.
		Transform t = root;
		switch(location)
		{
		case Location.root:
			t = root;
			break;
		case Location.chest:
			t = chest;
			break;
		case Location.wrist:
			t = wrist;
			break;
		case Location.neck:
			t = neck;
			break;
		case Location.ankle:
			t = ankle;
			break;
		case Location.head:
			t = head;
			break;
		case Location.above:
			t = above;
			break;
		case Location.setByProjectile:
			t = root;
			break;
		}
		
		return t;
	}
}
