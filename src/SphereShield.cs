/*
 * Attaches the shield to spawnBone, and applies floatingOffset when the FloatMode object in the
 * scene is in flying mode.
 */
using UnityEngine;

public class SphereShield : ConstructShield {
	
	public Vector3 floatingOffset = Vector3.zero;
	
	void Start () {
		var follow = gameObject.AddComponent<FollowBone>();
		follow.bone = spawnBone;
		
		// Without a FloatMode-tagged object, the shield follows the bone with no offset.
		var go = GameObject.FindWithTag("FloatMode");
		if (go != null) {
			var fm = go.GetComponent<FloatMode>();
			if (fm.mode == FloatMode.Mode.flying) {
				follow.offset = floatingOffset;
			}
		}
	}
}
