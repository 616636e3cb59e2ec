using UnityEngine;
using System.Collections;

//This class is used for the fixed camera angle which follows the charcater
public class CameraSingleAngle : CameraScript 
{
	public	Transform	player = null;
	public	Vector3	offsetClose = new Vector3(0,3,4);
	public	Vector3	offsetFar = new Vector3(0,4,8);
  
  public  float   rotationSpeed = 1;
	public	float positionAdjustment = 3;
	public	float speedAdjustment = 3;
  
	public	Vector3	lookOffset;
	
	protected	Vector3	lastPos = Vector3.zero;
	protected	Vector3	lastVelocity = Vector3.zero;
	protected	ObjectFading	ctrl = null;
	protected float fieldOfView = 0;
  protected Vector3 lookOffsetDefault;
	protected bool reset;
	protected Vector3 offset;
	
	//------------------------------------------------------------------------
	IEnumerator Start()
	{
		enabled = false;
		
		yield return LevelInitialization.WaitUntilReady();
		
		enabled = true;
		fieldOfView = GetComponentInChildren<Camera>().fieldOfView;
		ctrl = GetComponent(typeof(ObjectFading)) as ObjectFading;
    lookOffsetDefault = lookOffset;
	}
	
	//------------------------------------------------------------------------
	public override void OnStartMoving()
	{
		//In reset, we intelligently decide where we should be instead of blending into position
		reset = true;
	}
	
	//------------------------------------------------------------------------
	public override void GetPositionAndLookVector(ref Vector3 pos, ref Vector3 forward, ref Vector3 up)
	{
		// The per-frame move is normalized, so speed does not matter, only direction, and a still
		// player gives a zero vector.
		Vector3 vel = Utils.SafeNormalize(player.position - lastPos);
		// Smoothed so brief turns don't flip between the close and far offsets.
		vel = Vector3.Lerp(lastVelocity, vel, Time.deltaTime * speedAdjustment);
		lastPos = player.position;
		lastVelocity = vel;
		
		//Determine whether we're going to in the opposite direction we're looking at
		//This is done by computing the velocity vector and playerForeward and computing the dot product of the two to determine whether or not they're "perpenducular"
		
		float dot = Vector3.Dot(Utils.FlattenY(vel), Utils.FlattenY(forward).normalized);
		
		//If dot is negative, then we're likely to be moving directly towards the direction we're facing
		dot = Mathf.Max(0, -dot);
		// Example: walking straight at the camera gives dot 1 and the far offset, sideways gives 0
		// and the close offset.
		offset = Vector3.Lerp(offsetClose, offsetFar, dot);

    
    // After a cut the camera snaps into place once instead of blending from its old pose.
    if( reset )
    {
      // reset camera position and lookat vector to anticipate player movement:
      pos = player.position + offset;
      // Left unnormalized, the caller gets a full direction vector.
      forward = player.position + lookOffset - pos;
      reset = false;
    }
    else
    { 
      pos = Vector3.Lerp(pos, player.position + offset, Time.deltaTime * positionAdjustment);
      
      // Slerp runs over the raw difference vectors, so their lengths feed into the blend.
      forward = Vector3.Slerp(forward, player.position + lookOffset - pos, Time.deltaTime * rotationSpeed);
    }
    up = Vector3.up;
    // Occlusion is tested against a point one unit above the player.
    ctrl.DoOcclusion(pos, player.position + Vector3.up);
		
	}
	
	//------------------------------------------------------------------------
	public override void GetFieldOfView(ref float fov)
	{
		fov = fieldOfView;
	}
}
