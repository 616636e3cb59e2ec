using UnityEngine;
using System.Collections;

public class CameraFocusOnFighters : CameraScript 
{
	public	Vector3		offset = new Vector3(0,2,3);
	public	Vector3		lookOffset = new Vector3(0,2,0);
	public	float		distanceForSidewaysView = 5;
	public	float		distanceForShoulderView = 12;
	public	float		damping = 3;
	public	bool		alwaysShowGizmos = false;
	public	float		bezierPrecision = 100;
	
	private	Transform		playerTrans;
	private	Transform		enemyTrans;
	private	PlayerCameraTargets		playerTargets;

	private	Vector3	lookTarget;
	private	Vector3	center;	//look through this position (halfway between player and opponent)
	private	Vector3	restingPosition;

	private	Vector3		cameraPosition;
	private	Vector3		targetPosition;
	private	Bezier		bezier;
	private	float		bezierFrac = 0;
	
	protected	CombatPhase combat;
	protected	FightingAxis	fightingAxis;

	//------------------------------------------------------------------------
	IEnumerator Start()
	{
		combat = GameObject.FindWithTag("CombatPhase").GetComponent(typeof(CombatPhase)) as CombatPhase;
		// Fighter transforms exist only after WaitForFighters, so none of them are read before it.
		yield return combat.WaitForFighters();
		playerTrans = combat.player.transform;
		playerTargets = playerTrans.GetComponent(typeof(PlayerCameraTargets)) as PlayerCameraTargets;
		enemyTrans = combat.enemy.transform;
		
		// resting position is halfway between the two combatants, offset by an arbitrary amount:
		Vector3	toOpponent = enemyTrans.position - playerTrans.position;
		restingPosition = playerTrans.position + toOpponent*0.5f + offset;
		cameraPosition = restingPosition;

		fightingAxis = GameObject.FindWithTag("FightingAxis").GetComponent(typeof(FightingAxis)) as FightingAxis;
	}
	
	//------------------------------------------------------------------------
	public override void GetPositionAndLookVector(ref Vector3 pos, ref Vector3 forward, ref Vector3 up)
	{		
		// find current goal for the camera position
		// The way the camera looks at the target is that it locks onto one and actually positions itself
		// partially behind the targeted opponent and partially to the side closest to the opponent
		
		// defensive coding for players that haven't initialized their fighters:
		if( enemyTrans == null || playerTrans == null ) 
		{
			// Fighters are fetched again if they were not ready at Start or have since been
			// replaced.
			playerTrans = combat.player.transform;
			playerTargets = playerTrans.GetComponent(typeof(PlayerCameraTargets)) as PlayerCameraTargets;
			enemyTrans = combat.enemy.transform;
		}
			
		Vector3	toOpponent = enemyTrans.position - playerTrans.position;
		center = playerTrans.position + toOpponent*0.5f;
		
		// Compute the point we need to look at, and the position we need to look from, according to the fighters' positions along the fighting axis:
		Vector3	baseOffset = fightingAxis.xAxis*offset.x + fightingAxis.yAxis*offset.y + fightingAxis.zAxis*offset.z;
		restingPosition = center + baseOffset;
			
		// Determine which side of the targets the camera should end up:
		float distToLeftTarget = (playerTargets.targetLeft.position-restingPosition).sqrMagnitude;
		float distToRightTarget = (playerTargets.targetRight.position-restingPosition).sqrMagnitude;
		// Compared as squared lengths, so no square root is needed; on a tie the left target is
		// used.
		bool useRightTarget = distToRightTarget < distToLeftTarget;
			
		// Now determine the two points for the bezier continuum: one for the "close" shot and one for the "far" shot
		Vector3	pointOfInterest = (useRightTarget)? playerTargets.targetRight.position : playerTargets.targetLeft.position;
			
		// The far point should always stay the same, regardless of where the enemies are located.
		// For the close point, it should be located along the fighting axis so the player doesn't have to turn too far, but on the same
		// plane as the far point. So if the fighters are initialized at roughly the same y location, the close point will set along the fighting
		// axis, between the restingPosition and the pointOfInterest:
		Vector3	close = Vector3.Project( pointOfInterest - restingPosition, fightingAxis.xAxis );
		// The close point lies on the fighting x axis, level with the target, so the close shot
		// needs little turning.
		Vector3	closePoint = restingPosition + close;
		closePoint.y = pointOfInterest.y;	// Adjust the anchor poit to be coplanar with the target
		bezier = new Bezier(restingPosition, closePoint, closePoint, pointOfInterest, bezierPrecision);
			
		// compute interpolation variable within the Bezier continuum:
		float	distance = Mathf.Clamp( Utils.FlattenY(toOpponent).magnitude , distanceForSidewaysView, distanceForShoulderView );
		// Example: with sideways 5, shoulder 12 and a flat distance of 8.5, targetFrac = 3.5/7 =
		// 0.5; at 5 or less it is 0, at 12 or more it is 1.
		float	clampedDistance = distance - distanceForSidewaysView;
		float	gap = distanceForShoulderView - distanceForSidewaysView;
		float	targetFrac = clampedDistance/gap;
		
		// Damps the curve parameter, so a sudden change in distance slides the camera along the
		// bezier instead of jumping it.
		bezierFrac = Mathf.Lerp(bezierFrac, targetFrac, damping*Time.deltaTime);
		cameraPosition = bezier.Evaluate( bezier.Reparameterize(bezierFrac, 10));
		
		// The look target is a point in between the player and the midpoint, based on the view angle:
		Vector3	midPointNormal = playerTrans.position-center;
		Vector3	cameraOffset = center-cameraPosition;
		// Near 1 when the camera looks along the line between the fighters, so the focus moves up
		// to halfway toward the player.
		float	angleBetweenLOSandMidpoint = Mathf.Abs( Vector3.Dot( midPointNormal.normalized, cameraOffset.normalized ));
		Vector3	focusPoint = Vector3.Lerp(center, playerTrans.position, angleBetweenLOSandMidpoint*0.5f);
		Vector3	lookOff = fightingAxis.xAxis*lookOffset.x + fightingAxis.yAxis*lookOffset.y + fightingAxis.zAxis*lookOffset.z;
		targetPosition = focusPoint + lookOff;
		
		// damp camera pos and rotation to make it smooth
		pos = Vector3.Lerp(pos, cameraPosition, Time.deltaTime*15);
		forward = Vector3.Lerp(forward, (targetPosition-pos).normalized, Time.deltaTime*15);
		
		// Up is always world up, so this camera never rolls.
		up = Vector3.up;
	}
	
	//------------------------------------------------------------------------
	void OnDrawGizmos()
	{
		if( alwaysShowGizmos ) DrawGizmos();
	}

	//------------------------------------------------------------------------
	void OnDrawGizmosSelected()
	{
		if( !alwaysShowGizmos ) DrawGizmos();
	}
	
	//------------------------------------------------------------------------
	void DrawGizmos()
	{
		// draw bezier path:
		if( bezier != null )
		{
			int precision = 50;
			for( int i = 0; i < precision; ++i )
			{
				Gizmos.DrawLine( bezier.Evaluate((float)i/(float)(precision)), bezier.Evaluate((float)(i+1)/(float)(precision)));
			}
		
			// draw line between combatants:
			if( playerTrans != null && enemyTrans != null )
			{
				Gizmos.DrawLine( playerTrans.position, enemyTrans.position ); 
			}

			// draw look-at line:
			Gizmos.DrawLine( center, bezier.origin );
			Gizmos.DrawLine( cameraPosition, targetPosition );
			
			// draw target spot as a sphere:
			float radius = 0.05f;
			Gizmos.color = Color.yellow;
			Gizmos.DrawSphere(targetPosition,radius);
			Gizmos.DrawSphere(bezier.origin,radius);
			Gizmos.DrawSphere(bezier.destination,radius);
			Gizmos.DrawSphere(bezier.controlPoint1,radius);
		}
	}
	
}
