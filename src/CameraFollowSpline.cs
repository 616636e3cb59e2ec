using UnityEngine;
using System.Collections;

//------------------------------------------------------------------------
public class CameraFollowSpline : CameraScript
{
	/// <summary>
	/// Example: at 5 per second and 60 fps, about 8% of the gap is closed each frame.
	/// </summary>
	public float		followSpeed = 5;		// fraction blended per sec
	public Transform player = null;
	public float		minimumAngle = -.4f;
	public Vector3		offsetToTarget = new Vector3(0,0,4);
	public float		maxDelta = 1/2f;	// maximum fraction that can be moved per frame.
	public float		minimumDistanceToTarget = 10;
	public Vector3		lookOffset = new Vector3(0,2,0);
	public CurveObject	curve = null;
	
	public Vector3		currentPos;

	private	Vector3		targetPosition;
	private Vector3		alternativePosition;
	private	ObjectFading	ctrl = null;

	//------------------------------------------------------------------------
	IEnumerator Start()
	{
		enabled = false;
		
		yield return LevelInitialization.WaitUntilReady();
		
		enabled = true;
		ctrl = GetComponent(typeof(ObjectFading)) as ObjectFading;
		// An assigned player is kept; only an empty field is filled from the "Player" tag.
		if( player == null )
		{
			player = GameObject.FindWithTag("Player").transform;
		}
		float	frac;
		currentPos = curve.curve.ClosestPointOnCurveBinary( player.position, 15, out frac );
	}
	
	//------------------------------------------------------------------------
	public override void GetPositionAndLookVector(ref Vector3 pos, ref Vector3 forward, ref Vector3 up)
	{
		// A new round respawns the fighters: follow the new player.
		if( player == null )
			player = GameObject.FindWithTag("Player").transform;

		// find current goal for the camera position:
		float	frac;
		targetPosition = curve.curve.ClosestPointOnCurveBinary( player.position, 50, out frac );
		
		// determine if the curve position is not far enough from the player and push it further away if necessary:
		float	distanceError = Mathf.Max(minimumDistanceToTarget - Utils.FlattenY(player.position-targetPosition).magnitude, 0);
		if( distanceError != 0 )
		{
			// Assumes the curve parameter runs evenly with length; the result is clamped to the
			// curve ends.
			frac -= distanceError/curve.curve.length;
			targetPosition = curve.curve.Evaluate( Mathf.Clamp01(frac) );
		}
		
		// blend on the ground so spline movements locate into smooth motion paths on screen:
		Vector3	groundpos = Vector3.Lerp( currentPos, targetPosition, Time.deltaTime*followSpeed );

		// limit the blend factor if we're trying to jump ahead too far:
		float	distToKeepUp = (groundpos-currentPos).magnitude;
		// Caps each step at maxDelta world units; a zero step divides to infinity, which clamps to
		// 1 and does nothing.
		float	blendFactor = Mathf.Clamp01(maxDelta/distToKeepUp);
		currentPos = Vector3.Lerp(currentPos, groundpos, blendFactor );

		// Find the camera offset for the look direction. we basically want the camera to look TOWARDS the player,
		// so the lookOffset must be interpreted in the same directions as the player
		Vector3	lookOff = lookOffset.x*player.right + lookOffset.y*Vector3.up + lookOffset.z*player.forward;
		
		// Find the offset for the camera, which we want to be relative to the curve:
		Vector3	posOff = offsetToTarget.x*curve.curve.Derivative(frac).normalized + offsetToTarget.y*Vector3.up + offsetToTarget.z*forward;
		
		// set camera look-at and position according to the curve location and tracking offset:
		forward = (player.position + lookOff- currentPos).normalized;	
		pos		= currentPos + posOff;
		
		// Heighten camera up if it's pointing too low:
		float	angle = Vector3.Dot(forward, Vector3.up);
		// A dot below minimumAngle means the view points too far down.
		if( angle < minimumAngle )
		{
			Vector3	horizontalForward = forward;
			horizontalForward.y = 0;
			horizontalForward = horizontalForward.normalized;
			// Both are negative, so minimumAngle/angle is under 1 and the view is pulled partway
			// toward the horizontal.
			forward = Vector3.Slerp(horizontalForward, forward, minimumAngle/angle);
		}

		up = Vector3.up;
		// Occlusion is tested against a point one unit above the player's root.
		ctrl.DoOcclusion(pos,player.position + Vector3.up);
	}

	//------------------------------------------------------------------------
	void OnDrawGizmosSelected()
	{
		if( !player )
			return;

		Gizmos.color = Color.yellow;
		Gizmos.DrawLine(player.position, targetPosition);
	}


}
