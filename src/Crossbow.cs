/*
 * Hand-held crossbow that follows the owner's left spawn point every LateUpdate and, each time a
 * projectile spawns, fans numberOfBolts arrows around an aim line toward the enemy's chest. The
 * aim starts from the flattened direction and is turned toward the chest by at most maxAimOffset
 * degrees. Each bolt is then turned by its own horizontal and vertical offset and selected with
 * the muzzle as its bone.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Crossbow : Construct {
	public GameObject boltPrefab;
	public float maxAimOffset = 10.0f;
	public int numberOfBolts = 3;
	public float arrowSpreadHoriz = 30.0f;
	public float arrowSpreadVert = 10.0f;
	public GameObject muzzleFlash;
	public Transform muzzle;
	public string[] shootSounds;
	public LayerMask rayCastLayerMask;
	public GameObject constructionEffect;
	
	private List<ManagedClip> shootClips;

	protected Transform hand;
	
	private void Start(){
		CharacterCombatController controller = owner.GetComponentInChildren<CharacterCombatController>();
		hand = controller.leftSpawnpoint;
		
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
	
	/// <summary>
	/// Plays nothing when no shoot sounds are set.
	/// </summary>
	private void ShootSound(){
		if(shootSounds != null && shootSounds.Length > 0){
			ManagedAudio.GetClip(Utils.PickRandom(shootSounds)).PlayOnce(transform.position);
		}
	}
	
	protected override void OnSpawnProjectile(){
		GameObject enemy = GameObject.FindWithTag(owner.tag == "Player" ? "Opponent" : "Player");
		
		Vector3 opponentPos = enemy.GetComponent<TargetLocator>().chest.position;
		Vector3 toOpponent = opponentPos - muzzle.position;
		Vector3 shootingDir = Utils.FlattenY(toOpponent).normalized;
		
		Vector3 direct = Vector3.RotateTowards(
			shootingDir,
			toOpponent.normalized,
			Mathf.Deg2Rad * maxAimOffset,
			0.0f
			);
		
		float horizSpreadMin = arrowSpreadHoriz * -0.5f;
		float vertSpreadMax = arrowSpreadVert * 0.5f;
		
		// Spreads the bolts evenly across the full angles; for example, 3 bolts with 30 and 10
		// degrees get horizontal offsets of -15, 0 and 15 and vertical offsets of 5, 0 and -5.
		float horizStep = arrowSpreadHoriz / (numberOfBolts - 1);
		float vertStep = arrowSpreadVert / (numberOfBolts - 1);
		
		for(int i=0; i<numberOfBolts; i++){
			float horizOffset = horizSpreadMin + (horizStep * i);
			float vertOffset = vertSpreadMax - (vertStep * i);

			GameObject bolt = (GameObject)Instantiate(boltPrefab, muzzle.position, Quaternion.identity);
			// Setting up and then forward gives each bolt a basis with no roll before its two
			// offset turns.
			bolt.transform.up = Vector3.up;
			bolt.transform.forward = direct;

			// This RotateAround overload takes radians, so the degree offsets are converted.
			bolt.transform.RotateAround(bolt.transform.up, Mathf.Deg2Rad * horizOffset);
			bolt.transform.RotateAround(bolt.transform.right, Mathf.Deg2Rad * vertOffset);
			
			CrossbowArrow arrow = bolt.GetComponent<CrossbowArrow>();
			arrow.Select(owner, ignoredColliders, muzzle);
		}
	}
	
	protected override IEnumerator OnDeselect(){
		DestroyParticleEmitters();
		// wait for particles to be destroyed
		yield return WaitForNoParticles();
	}
}
