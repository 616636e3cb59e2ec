using UnityEngine;
using System.Collections;

// Smooths a camera to follow a character at a distance and offset,
// but includes the X and Z axis in motion if the main camera is not
// going to the world up position.
public class SmoothFollowMixed : MonoBehaviour, Shakable
{
	# region Properties
	
	/// <summary>
	/// Peak vertical offset per unit of power, and how long one shake lasts in seconds.
	/// </summary>
	private const float shakeAmplitude = 0.7f;
	private const float shakeDuration = 0.4f;

	public Transform target;
	public float distance = 5.0f;
	public float height = 2.0f;
	public float heightDamping = 2.0f;
	public float rotationDamping = 3.0f;
	public float sideOffset = 0.0f;
	public bool forceWorldUp = true;
	public Vector3 lookOffset = Vector3.up;
	private Vector3 prevOffset;
	private float lookAtDampFactor = 5f;
	private float lookatDamping = 0.1f;
	public int shocks = 5;
	private Vector3 prevVelocity;
	private ArrayList fixedZones;
	
	//transform we update
	private Transform trans;
	
	//for crossfade over camera's movement style
	private bool fading = false;
	private float fader = 0;
	
	//used for shaking
	private float shakeMagnitude = 0;

	# endregion
	
	void Start () 
	{
		prevOffset = lookOffset;
		
		trans = transform;
		
		//set up this list for fixed zone tracking
		fixedZones = new ArrayList();
		foreach (GameObject g in GameObject.FindGameObjectsWithTag("FixedCameraZone"))
			fixedZones.Add(g.collider);
		
		if (target != null)
		{
			//make sure there is a velocity if it can get one -- don't aim for small values
			prevVelocity = target.forward;
		}
	}
	
	//used to make the targeter turn more smoothly
	Vector3 LookAtOffset()
	{
		Vector3 vel = target.rigidbody.velocity;
		// Velocity more than 35° off the facing uses the slower damping (5 instead of 10), so
		// turns are followed more gently.
		if (Vector3.Angle(vel, target.forward) > 35)
		{
			//if the velocity is very different from the targets and set to 0
			vel = Vector3.zero;
			lookatDamping = lookAtDampFactor;
		}
		else
		{
			lookatDamping = lookAtDampFactor * 2;
		}
		
		// Exponential approach toward lookOffset. A larger damping reaches it sooner.
		prevOffset = Vector3.Lerp(prevOffset, lookOffset, Time.deltaTime * lookatDamping);
		
		return prevOffset;
	}
	
	//get the position for the world up position
	Vector3 GetPositionWorldUp(Vector3 velo)
	{
		//calculate their yaw in the xz plane from the velocity
		float yawFromVelo = Quaternion.LookRotation(velo).eulerAngles.y;
		
		//dampen this from their positions in the xz plane
		float wantedRotationAngle = Mathf.LerpAngle(trans.eulerAngles.y, yawFromVelo, rotationDamping * Time.deltaTime);
		// Keeps only yaw so the world-up camera stays level.
		Quaternion current = Quaternion.Euler(0, wantedRotationAngle, 0);
		
		//normal uses target.position but adjusting the rotation this way causes problems
		//because we're not changing the camera's rotation as quickly as we should
		return target.position
			- (current * Vector3.forward) * distance
			+ (Vector3.up) * height;
	}
	
	//get the position in "free mode" -- directly behind the player, all axis considered
	Vector3 GetPositionFree(Vector3 velo)
	{
		return target.position 
			- target.forward * distance 
			+ target.up * height;
	}
	
	//get the rotation in world up
	Quaternion GetRotationWorldUp()
	{
		return Quaternion.LookRotation(target.position + LookAtOffset() - trans.position);
	}
	
	//get the rotation in free mode
	Quaternion GetRotationFree()
	{
		return Quaternion.LookRotation(target.position + target.TransformDirection(lookOffset) - trans.position, target.up);
	}
	
	//get the smoothly damped associated member
	Vector3 GetPosition(Vector3 velo)
	{
		// Zero velocity cannot feed LookRotation, so free mode is used regardless of forceWorldUp.
		Vector3 p0 = (velo.magnitude > 0) ? (forceWorldUp ? GetPositionWorldUp(velo) : GetPositionFree(velo)) : GetPositionFree(velo);
		
		//cross fade to the world up position while this is occuring
		if (fading)
			return Vector3.Lerp((!forceWorldUp ? GetPositionWorldUp(velo) : GetPositionFree(velo)), p0, fader);
		else
			return p0;
	}
	
	//get the smoothly damped associated member
	Quaternion GetRotation()
	{
		// While fading, blends from the other mode's result (fader 0) to the current mode's result
		// (fader 1).
		Quaternion p0 = forceWorldUp ? GetRotationWorldUp() : GetRotationFree();
		
		//cross fade to the world up position while this is occuring
		if (fading)	return Quaternion.Lerp((!forceWorldUp ? GetRotationWorldUp() : GetRotationFree()), p0, fader);
		else		return p0;
	}

	void LateUpdate ()
	{
		if (!target) return;
		
		//get velocity
		Vector3 vel = target.rigidbody.velocity;

		// Below 2 units/s the last faster velocity is reused, so small jitter does not swing the
		// camera.
		if (vel.magnitude < 2f)
		{
			vel = prevVelocity;
		}
		
		//move to the appropriate position
		trans.position = GetPosition(vel);
		
		//wall collision check
		RaycastHit hit; 
		// Casts from the target to the camera. A hit moves the camera to the hit point so the
		// surface is not between them.
		if (Physics.Linecast (target.position, trans.position, out hit, Utils.GetLayer("surface").value | Utils.GetLayer("cameraCollider").value)) 
		{	//put the camera in front of the wall if it will collide with the player
			trans.position = hit.point;
		}
		
		// Rotation is computed after the wall clamp so it aims from the final position.
		trans.rotation = GetRotation();
		
		//shake the camera
		if (shakeMagnitude != 0)
			trans.Translate(Vector3.up * shakeMagnitude, Space.World);
		
		// While slow, vel already holds the previous value, so the last fast direction is carried
		// forward.
		prevVelocity = vel;
	}
	
	//fade the center of the rotation to the world up, free style or vise versa
	IEnumerator CrossFadeCam()
	{
		fading = true;
		fader = 0;
		
		//wait, frame independent
		float startTime = Time.time;
		// A one-second fade. fader rises from 0 to 1 with elapsed time.
		while (Time.time - startTime < 1)
		{
			fader = (Time.time - startTime) / 1;
			yield return 1;
		}
		
		fader = 1;
		fading = false;
	}
	
	//fixed update checks for fixed camera zones
	void FixedUpdate()
	{
		//where did we just determine that we need the camera to be
		bool newWorldUp = true;
		
		// FixedUpdate can run before Start has built the list.
		if (fixedZones == null) return;
		
		//go through the list of fixed areas to see if the camera should be there in this instance
		if (fixedZones.Count > 0)
		{
			// Every FixedCameraZone collider must be a BoxCollider, or this cast throws.
			foreach (BoxCollider o in fixedZones)
			{
				//the position of the camera relative to the collider origin and a bounds check for non-rotated colliders
				Vector3 pos = o.transform.InverseTransformPoint(trans.position);
				// The test is done in the collider's local space, so rotated and scaled boxes are
				// handled correctly.
				Bounds bounds = new Bounds(o.center, o.size);
				
				//if the camera is in the collider then use a static position instead of the chase position
				if (bounds.Contains(pos))
				{
					newWorldUp = false;
					break;
				}
			}
		}
		
		//if we just changed worldup modes then crossfade the camera
		if (newWorldUp != forceWorldUp)
			StartCoroutine(CrossFadeCam());
			
		//set new world up flag
		forceWorldUp = newWorldUp;
	}
	
	//call this to shake the camera
	public void Shake(float power) { StartCoroutine(ShakeIt(power)); }
	
	//courutine to shake the camera a little bit
	IEnumerator ShakeIt(float power)
	{ 
		//shake until duration is up
		float startTime = Time.time;
		while (Time.time - startTime < shakeDuration)
		{
			// The envelope falls linearly from 0.7 × power to 0 over 0.4 s. At 0.2 s the peak is
			// 0.35 × power.
			shakeMagnitude = shakeAmplitude 
				* power 
				* Utils.SquareWave(((Time.time - startTime) / shakeDuration) * shocks) 
				* (1 - (Time.time - startTime) / shakeDuration);
			yield return 1;
		}
		
		//set up camera position
		shakeMagnitude = 0;
	}
}
