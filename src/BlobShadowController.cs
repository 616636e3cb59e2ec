/*
 * Keeps a shadow object centred horizontally under a set of transforms after they move each frame,
 * and can turn it to point straight down.
 */
using UnityEngine;
using System.Collections.Generic;

public class BlobShadowController : MonoBehaviour {

	private Transform trans;
	public List<Transform> stayBetween = new List<Transform>();
	public bool forceWorldUp = false;

	private void Start() {
		trans = transform;
	}

	private void LateUpdate() {
		if (stayBetween.Count > 0) {
			Vector3 average = Vector3.zero;
			foreach (Transform t in stayBetween) {
				average += t.position;
			}
			average /= stayBetween.Count;
			// Only x and z follow the average and the height is kept; for example, targets at x 0
			// and x 4 put the shadow at x 2.
			trans.position = new Vector3(average.x, trans.position.y, average.z);
		}
		if(forceWorldUp) {
			trans.forward = -Vector3.up;
		}
	}
}
