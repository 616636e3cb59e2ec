/*
 * Drives a two-handed rotating-barrel weapon. Update moves the barrel speed by
 * currentSpeedIncrement each frame, clamped between zero and barrelRotationSpeed, and sets the
 * looping spin sound's volume and pitch to the resulting fraction. Starting use launches the Fire
 * coroutine, which waits for full barrel speed and then toggles the muzzle flash every half shot
 * interval, casting one ray per shot. Stopping use cancels Fire and sets a negative increment, so
 * the barrel winds down at half the spin-up rate. LateUpdate places the gun at the right hand,
 * pointing toward the left hand, whenever both hands are known.
 */
using System.Collections;
using UnityEngine;

public class GatlingGun : Construct {
	public Transform leftGrip;
	public Transform rightGrip;
	public float rateOfFire = 20.0f;
	public float barrelSpinupTime = 0.5f;
	public float barrelRotationSpeed = 20.0f;
	public Transform muzzleFlash;
	public Light muzzleFlashLight;
	public Transform barrel;
	public ParticleEmitter shellPort;
	public LayerMask rayCastLayerMask;
	public GameObject shotQuad;
	public string fireSoundID;
	public string spinSoundID;
	
	private ManagedClip fireClip;
	private ManagedClip spinClip;
	private AudioSource fireSrc;
	private AudioSource spinSrc;
	
	protected Transform leftHand;
	protected Transform rightHand;
	protected MeshRenderer flashMeshRenderer;
	protected float currentBarrelSpeed;
	protected float defaultSpeedIncrement;
	protected float currentSpeedIncrement;
	protected float shotInterval;
	protected Ray bulletTrail;
	protected bool isFiring; // True if we're trying to fire.

	private void Start () {
		flashMeshRenderer = muzzleFlash.GetComponentInChildren<MeshRenderer>();
		
		if (owner) {
			CharacterCombatController owner_controller = owner.GetComponentInChildren<CharacterCombatController>();
			leftHand = owner_controller.leftSpawnpoint;
			rightHand = owner_controller.rightSpawnpoint;
		}
		
		fireClip = ManagedAudio.GetClip(fireSoundID);
		spinClip = ManagedAudio.GetClip(spinSoundID);
		
		// The spin loop plays from the start; Update keeps its volume and pitch at zero until the
		// barrel turns.
		spinSrc = spinClip.PlayLooping(gameObject);
		
		// With rateOfFire 20, shotInterval is 0.05 s, so Fire shows the flash for 0.025 s and
		// hides it for 0.025 s per shot.
		shotInterval = 1.0f / rateOfFire;
		// Speed gain per second: 20 / 0.5 = 40, so from rest the barrel reaches full speed in 0.5
		// s; at the halved rate used on stop it needs 1 s to halt.
		defaultSpeedIncrement = barrelRotationSpeed / barrelSpinupTime;
		currentSpeedIncrement = 0.0f;
		
		Flare(false);
	}
	
	protected override IEnumerator OnSelect () {
		yield break;
	}
	
	protected override IEnumerator OnDeselect () {
		Flare(false);
		FireSound(false);
		
		// Unparenting the shell emitter keeps ejected shells in the scene apart from the gun, and
		// autodestruct lets the legacy particle system remove it once it is empty.
		shellPort.transform.parent = null;
		shellPort.GetComponent<ParticleAnimator>().autodestruct = true;
		shellPort.Emit(0);
		yield break;
	}
	
	protected override IEnumerator OnStartUsing () {
		// Reset here; Fire raises it again only after the barrel reaches full speed.
		_inOperation = false;
		StartCoroutine("Fire");
		yield break;
	}
	
	protected override IEnumerator OnStopUsing () {
		isFiring = false;
		currentSpeedIncrement = -defaultSpeedIncrement * 0.5f;
		StopCoroutine("Fire");
		Flare(false);
		FireSound(false);
		yield break;
	}
	
	IEnumerator Fire () {
		isFiring = true;
		currentSpeedIncrement = defaultSpeedIncrement;
		
		// If the barrel is still at full speed from an earlier burst, this wait ends at once.
		while (currentBarrelSpeed < barrelRotationSpeed) {
			yield return null;
		}
		_inOperation = true;
		FireSound(true);
		while (true) {
			Flare(true);
			Raycast();
			yield return new WaitForSeconds(shotInterval * 0.5f);
			Flare(false);
			yield return new WaitForSeconds(shotInterval * 0.5f);
		}
	}
	
	/// <summary>
	/// Any running fire loop is cleaned up first, so repeated calls with true never leave two loops
	/// playing.
	/// </summary>
	private void FireSound (bool on) {
		if (fireSrc != null) {
			fireClip.CleanUp(fireSrc);
			fireSrc = null;
		}
		if (on) {
			fireSrc = fireClip.PlayLooping(gameObject);
		}
	}
	
	private void Flare (bool on) {
		if (muzzleFlashLight) muzzleFlashLight.enabled = on;
		if (flashMeshRenderer) {
			flashMeshRenderer.enabled = on;
			Vector3 rotation = muzzleFlash.localRotation.eulerAngles;
			// Each toggle gives the flash a random roll between 0 and 180 degrees so consecutive
			// flashes look different.
			rotation.z = Random.Range(0.0f, 180.0f);
			muzzleFlash.localRotation = Quaternion.Euler(rotation);
		}
		if (on && shellPort) {
			shellPort.Emit(1);
		}
	}
	
	private void Raycast () {
		bulletTrail.origin = barrel.position;
		// The barrel's negative local up axis is the firing direction.
		bulletTrail.direction = -barrel.up;
		
		RaycastHit hitInfo;
		if (Physics.Raycast(bulletTrail, out hitInfo, Mathf.Infinity, (int)rayCastLayerMask)) {
			MachineGunTrail.Create(shotQuad, muzzleFlash.position, hitInfo.point);
			
			GameObject hitObject = hitInfo.collider.gameObject;
			// Non-character hits get blockEffect; a Player or Opponent tag switches to hitEffect
			// even when no combat controller is found.
			GameObject particleEffect = blockEffect;
			if (hitObject.tag == "Opponent" || hitObject.tag == "Player") {
				CharacterCombatController opponentCombatController = hitObject.GetComponent<CharacterCombatController>();
				if (opponentCombatController != null) {
					Harm(opponentCombatController);
				}
				
				particleEffect = hitEffect;
			}
			
			Instantiate(particleEffect, hitInfo.point, Quaternion.identity);
			
			// Play impact sounds
			if (impactSounds.Length > 0) {
				ManagedAudio.GetClip(Utils.PickRandom(impactSounds)).PlayOnce(hitInfo.point);
			}
		}
		else {
			// On a miss the trail is drawn 100 units along the firing direction.
			MachineGunTrail.Create(shotQuad, muzzleFlash.position, muzzleFlash.position + bulletTrail.direction * 100.0f);
		}
	}
	
	private void Update () {
		currentBarrelSpeed += currentSpeedIncrement * Time.deltaTime;
		currentBarrelSpeed = Mathf.Clamp(currentBarrelSpeed, 0.0f, barrelRotationSpeed);
		
		barrel.Rotate(0.0f, currentBarrelSpeed, 0.0f);
		
		// At half speed, 10 / 20 gives 0.5 for both spin volume and pitch.
		float fraction = (currentBarrelSpeed / barrelRotationSpeed);
		spinClip.desiredVolume = fraction;
		spinSrc.pitch = fraction;
	}
	
	private void LateUpdate () {
		Realign();
	}
	
	private void Realign () {
		// The hands stay null when there was no owner at Start, and the gun then keeps its own
		// placement.
		if (rightHand == null || leftHand == null) {
			return;
		}
		
		trans.position = rightHand.position;
		trans.forward = (leftHand.position - rightHand.position).normalized;
	}
	
	private void OnDrawGizmosSelected () {
		Gizmos.color = Color.green;
		Gizmos.DrawLine(bulletTrail.origin, bulletTrail.origin + bulletTrail.direction * 100.0f);
	}
}
