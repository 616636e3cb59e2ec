using UnityEngine;
using System.Collections;

//This class is used for the fixed camera angle which follows the charcater
public class CameraSingleAngleSideways : CameraSingleAngle {

	//------------------------------------------------------------------------
	IEnumerator Start()
	{
		enabled = false;
		
		yield return LevelInitialization.WaitUntilReady();
		
		enabled = true;
		fieldOfView = GetComponentInChildren<Camera>().fieldOfView;
		ctrl = GetComponent(typeof(ObjectFading)) as ObjectFading;
		
		if( player == null )
		{
			player = GameObject.FindWithTag("Player").transform;
		}
		// Seeding lastPos keeps the first frame from reading a jump from the origin as movement.
		lastPos = player.position;
    lookOffsetDefault = lookOffset;
	}
	
	//------------------------------------------------------------------------
	public override void GetPositionAndLookVector(ref Vector3 pos, ref Vector3 forward, ref Vector3 up)
	{
		Vector3 vel = Utils.SafeNormalize(player.position - lastPos);
		vel = Vector3.Lerp(lastVelocity, vel, Time.deltaTime * speedAdjustment);
		lastPos = player.position;
		lastVelocity = vel;
		
		//Determine whether we're going to in the opposite direction we're looking at
		//This is done by computing the velocity vector and playerForeward and computing the dot product of the two to determine whether or not they're "perpenducular"
		
		float dot = Vector3.Dot(Utils.FlattenY(vel), Utils.FlattenY(forward).normalized);  
		
		
		//If dot is negative, then we're likely to be moving directly towards the direction we're facing
		dot = Mathf.Max(0, -dot);
		
		offset = Vector3.Lerp(offsetClose, offsetFar, dot);
		
		// Overwritten below, and only the clamped value stays.
		offset.z = vel.z;
		
		//we need to determine where behind we're at (this is so the camera stays still longer, and lets us look at something for more time):

		int lookBehindFactor = 0;
		// The player's forward is already in world space.
		float forwardvectorz = player.forward.z;

		// Inside the ±0.2 band the factor stays 0, so the look offset does not flicker near
		// side-on.
		if (forwardvectorz > 0.2f) { //fixed by applying a deadzone
			lookBehindFactor = -1;
		}
		
		if (forwardvectorz < -0.2f) {
			lookBehindFactor = 1;
		}
		
    
		Vector3 lookOff = lookOffsetDefault;
		float zOffset = lookOff.z;
    
		float lookOffsetVelocity = 2*vel.z;
		// Example: vel.z is at most 1 in size, so 2*vel.z already lies in ±2 and the clamp to ±3
		// never bites.
		lookOffsetVelocity = Mathf.Clamp(lookOffsetVelocity, -3, 3);
		offset.z = lookOffsetVelocity;
			
		lookOff.z = zOffset;
		
		// Scaled by how fast the player is moving along z and flipped by facing, so the view looks
		// ahead only while moving.
		lookOff.z *= Mathf.Abs(vel.z);
		lookOff.z *= lookBehindFactor;
		
		// The changed lookOffset is kept between frames, so this blend builds over time; it starts
		// again from lookOffsetDefault.
		lookOffset = Vector3.Lerp(lookOffset, lookOff, Time.deltaTime * 3);
    
    if( reset )
    {
      // reset camera position and lookat vector to anticipate player movement:
      pos = player.position + offset;
      forward = player.position + lookOffset - pos;
      reset = false;
    }
    else
    { 
      // The smoothing here is a fixed 3 per second and does not use positionAdjustment.
      pos = Vector3.Lerp(pos, player.position + offset, Time.deltaTime * 3);
      forward = Vector3.Slerp(forward, player.position + lookOffset - pos, Time.deltaTime * rotationSpeed);
    }
    
    up = Vector3.up;
    ctrl.DoOcclusion(pos, player.position + Vector3.up);
	}
}
