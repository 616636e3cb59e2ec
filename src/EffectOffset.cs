/*
 * Each frame after movement, places the effect a quarter of the way from its parent toward the
 * main camera; parentless objects disable themselves.
 */
using UnityEngine;

public class EffectOffset : MonoBehaviour {
	
	Transform trans;
	Transform parentTrans;
	Transform cam;
	Vector3 offset = Vector3.zero;
	
	
	void Start () {
		trans = transform;
		
		cam = Camera.main.transform;
		
		if (trans.parent != null) {
			parentTrans = trans.parent;
		} else {
			this.enabled = false;
		}
	}
	
	void LateUpdate () {
		if (parentTrans != null) {
			// Example: a camera 8 units from the parent puts the effect 2 units toward it.
			offset = (cam.position - trans.parent.position) * 0.25f;
			
			trans.position = parentTrans.position + offset;
		}
	}
}
