/*
 * On init, casts a ray forward and downward along rayDirection to find a surface for the ball. On
 * a hit, the ball mesh and the anchor sit 0.2 units off the surface. On a miss, the anchor goes
 * rayLength along rayDirection and the hinge is removed.
 */
using UnityEngine;

public class ChainAttachment : ConstructAttachment {		
	[HideInInspector]
	public Vector3 rayDirection;
	public float rayLength = 6.0f;

	public LayerMask rayCastLayers = new LayerMask();

	public HingeJoint ballHinge;
	public Transform ballAnchor;
	public Transform ballMesh;

	protected override void InitAttachment(){
		ballAnchor.transform.up = Vector3.up;

		RaycastHit hit;
		// The direction is half the forward vector minus straight up; for a horizontal unit
		// forward, that points about 63 degrees below level.
		if (Physics.Raycast(transform.position, (rayDirection * 0.5f - Vector3.up).normalized, out hit, rayLength, rayCastLayers)){
			ballMesh.position = hit.point + hit.normal.normalized * 0.2f;
			ballMesh.right = -hit.normal;
			ballAnchor.position = hit.point + hit.normal.normalized * 0.2f;
		
		} else {
			ballAnchor.position = transform.position + rayDirection.normalized * rayLength;
			Destroy(ballHinge);
		}

		base.InitAttachment();
	}
	
	void OnDrawGizmosSelected(){
		Gizmos.color = Color.red;
		Gizmos.DrawLine(transform.position, transform.position + rayDirection.normalized * rayLength);
	}
}
