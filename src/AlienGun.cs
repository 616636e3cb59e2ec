/*
 * Hand-held beam weapon that follows the owner's left spawn point every LateUpdate and fires an
 * instant raycast shot each time a projectile spawns. ShootImpl aims at the enemy's chest and
 * stores that aim in bulletTrail. It then runs Raycast to deal damage or report a shield hit,
 * starts the muzzle flash, draws a ParticleBeam, and 0.05 seconds later launches a distortion
 * object along the same ray. Start must run before the first shot because it caches the flash
 * renderer, the flash light and the hand transform. The muzzle flash object is detached and
 * destroyed after the first shot, so later shots show no flash.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class AlienGun : Construct {
	public float maxAimOffset = 15.0f;
	public GameObject muzzleFlash;
	public Transform muzzle;
	public GameObject beam;
	public GameObject shotDistortionEffect;
	public LayerMask rayCastLayerMask;
	/// <summary>
	/// This length is used only for the drawn beam, the distortion velocity and the gizmo; the hit
	/// test in Raycast has no length limit.
	/// </summary>
	public new float rayLength = 45.0f;
	public GameObject constructionEffect;
	public string[] shootSounds;
	
	private List<ManagedClip> shootClips;

	protected Transform hand;
	/// <summary>
	/// Holds the ray of the most recent shot and is shared by ShootImpl, Raycast and the gizmo.
	/// </summary>
	protected Ray bulletTrail;
	
	private MeshRenderer muzzleFlashMesh = null;
	private Light muzzleFlashLight = null;

	private void Start(){
		muzzleFlashMesh = muzzleFlash.GetComponentInChildren<MeshRenderer>();
		muzzleFlashLight = muzzleFlash.GetComponentInChildren<Light>();
		// The flash starts hidden, and MuzzleFlash turns both parts on only for its short scale
		// tween.
		muzzleFlashLight.enabled = false;
		muzzleFlashMesh.enabled = false;
		CharacterCombatController controller = owner.GetComponentInChildren<CharacterCombatController>();
		// Cached once here; Realign copies this transform's full pose every LateUpdate so the gun
		// stays in the left hand after animation has placed the bones.
		hand = controller.leftSpawnpoint;
		
		// Turns on every emitter and renderer under the construction effect; OnDeselect later
		// calls DestroyParticleEmitters and waits until no particles remain.
		ParticleEmitter[] emitters = constructionEffect.GetComponentsInChildren<ParticleEmitter>();
		ParticleRenderer[] renders = constructionEffect.GetComponentsInChildren<ParticleRenderer>();
		foreach(ParticleEmitter pem in emitters){
			pem.enabled = true;
		}
		foreach(ParticleRenderer prend in renders){
			prend.enabled = true;
		}
	}

	private void LateUpdate(){
		Realign();
	}
	
	private void Realign(){
		trans.position = hand.position;
		trans.rotation = hand.rotation;
	}

	protected override void OnSpawnProjectile(){
		StartCoroutine("ShootImpl");
	}

	private IEnumerator ShootImpl(){
		string sound = Utils.PickRandom(shootSounds);
		ManagedAudio.GetClip(sound).PlayOnce(transform.position);
		
		// get direction
		string enemyTag = owner.tag == "Player" ? "Opponent" : "Player";
		Vector3 enemyPos = GameObject.FindWithTag(enemyTag).GetComponent<TargetLocator>().chest.position;
		Vector3 toEnemy  = enemyPos - muzzle.position;
		// RotateTowards turns the flattened direction toward the true line by at most maxAimOffset
		// degrees. For example, if the two differ by 30 degrees and maxAimOffset is 15, the shot
		// covers only 15 of them.
		Vector3 shootingDir = Utils.FlattenY(toEnemy).normalized;
		
		// do the traces
		bulletTrail.origin = muzzle.position;
		bulletTrail.direction = Vector3.RotateTowards(
			shootingDir,
			toEnemy.normalized,
			Mathf.Deg2Rad * maxAimOffset,
			0.0f
			);
		Raycast();
		StartCoroutine("MuzzleFlash");

		// beam particles
		ParticleBeam.Create(beam, bulletTrail.origin, bulletTrail.origin + bulletTrail.direction * rayLength);
		
		// shot distortion effects
		yield return new WaitForSeconds(0.05f);
		// Spawned after the wait at the muzzle position the shot used; its velocity is the whole
		// ray vector, so it moves rayLength units per second.
		GameObject gunDist = (GameObject)Instantiate(shotDistortionEffect, bulletTrail.origin, Quaternion.identity);
		AlienGunDistortion disto = gunDist.GetComponent<AlienGunDistortion>();
		disto.Initialize(bulletTrail.direction * rayLength);
	}

	private IEnumerator MuzzleFlash(){
		if(!muzzleFlash){
			yield break;
		}
		// Unparented so the flash stays where it fired while the gun keeps following the hand.
		muzzleFlash.transform.parent = null;
		muzzleFlashLight.enabled = true;
		muzzleFlashMesh.enabled = true;
		
		Vector3 srcScale = muzzleFlash.transform.localScale;
		Vector3 dstScale = new Vector3(6.0f, 3.0f, 6.0f);
		// The flash scales from its current size to (6, 3, 6) over 0.15 seconds and is then
		// destroyed.
		Timer timer = new Timer(0.15f);
		while(timer){
			muzzleFlash.transform.localScale = Vector3.Lerp(srcScale, dstScale, timer.progress);
			yield return null;
		}
		
		Utils.SafeDestroy(muzzleFlash);
		yield return null;
	}

	private void Raycast(){
		RaycastHit whatWeHit;
		
		// if we hit something
		if(Physics.Raycast(bulletTrail, out whatWeHit, Mathf.Infinity, (int)rayCastLayerMask)){
			// bullet effects	
			GameObject whatWeTouched = whatWeHit.collider.gameObject;
			// The block effect is the default; it switches to hitEffect only when the collider is
			// tagged as the other side, whether or not it has a combat controller.
			GameObject effectToSpawn = blockEffect;

			if(whatWeTouched.tag == "Opponent" || whatWeTouched.tag == "Player"){
				if(whatWeTouched.tag != owner.tag){
					CharacterCombatController ourTarget = whatWeTouched.GetComponent<CharacterCombatController>();
					if(ourTarget != null){
						Harm(ourTarget);
					}
					effectToSpawn = hitEffect;
				}
			}
			
			// A shield hit is reported to the shield but still spawns the block effect.
			if(whatWeTouched.tag == "Shield"){
				ConstructShield shield = whatWeTouched.GetComponent<ConstructShield>();
				shield.OnShieldHit();
			}

			Instantiate(effectToSpawn, whatWeHit.point, Quaternion.identity);
			if(impactSounds.Length > 0){
				ManagedAudio.GetClip(Utils.PickRandom(impactSounds)).PlayOnce(whatWeHit.point);
			}
		}
	}
	
	protected override IEnumerator OnDeselect(){
		DestroyParticleEmitters();
		if(muzzleFlash){
			Utils.SafeDestroy(muzzleFlash);
		}
		// Stops any flash tween that is still running, since its object has just been destroyed.
		StopCoroutine("MuzzleFlash");
		
		// wait for particles to be destroyed
		yield return WaitForNoParticles();
	}
	
	#region editor
	private void OnDrawGizmos(){
		Gizmos.color = Color.green;
		Gizmos.DrawLine(bulletTrail.origin, bulletTrail.origin + bulletTrail.direction * rayLength);
	}
	#endregion
}
