/*
 * A rock dropped onto the opponent: on select it starts at a point offset along the opponent's
 * forward, up and right axes, and Update lerps it to the opponent's position over life seconds.
 * While it flies both fighters may only be hit, block, fall over and fall under gravity, and a
 * temporary camera target marks the start point. A trigger hit or the end of the timer explodes it
 * once, and Deselect restores controls and destroys the camera target.
 */
using System.Collections;
using UnityEngine;

public class RockProjectile : ConstructProjectile {
	public float speed = 5.0f;
	public Vector3 positionOffset = new Vector3(5f,10f,2f);
	
	public GameObject brokenRockPrefab;
	
	private GameObject opponent;
	private Vector3 endposition;
	private Timer age;
	private bool dead = false;
	private GameObject camTarget;
	private CharacterMeta ownerMeta;
	private CharacterMeta opponentMeta;

	protected override IEnumerator OnSelect () {
		StartUsing();
		
		// Disable projectile immediately after some time
		StartCoroutine("CleanUp");
		
		string tag = (owner.tag == "Opponent")?"Player":"Opponent" ;
		opponent = GameObject.FindGameObjectWithTag(tag);
		opponentMeta = opponent.GetComponent<CharacterMeta>();
		ownerMeta = owner.GetComponent<CharacterMeta>();
		
		// With (5, 10, 2) the rock starts 5 units ahead of the opponent, 10 above and 2 to its
		// right.
		Vector3 startOffset = (positionOffset.x * opponent.transform.forward) + (positionOffset.y * opponent.transform.up) + (positionOffset.z * opponent.transform.right); 
		
		transform.position = opponent.transform.position + startOffset;
		transform.forward = (opponent.transform.position - trans.position).normalized;
		startPosition = transform.position;
		// Fixed at selection, so the opponent moving later does not change the path.
		endposition = opponent.transform.position;
		
		age = new Timer(life);
		
		// Create new projectile focus (so the opponent is still in focus while the projectile is flying)
		camTarget = new GameObject("RockCameraTarget");
		camTarget.transform.position = startPosition;
		if (cameraDirection) cameraDirection.targetTransform = camTarget.transform;
		
		StopControls(opponentMeta);
		StopControls(ownerMeta);
		yield break;
	}
	
	private void OnTriggerEnter (Collider other) {
		GameObject hitObject = other.gameObject;
		if (hitObject.tag == "Player" || hitObject.tag == "Opponent") {
			if (hitObject.tag != owner.tag) {
				CharacterCombatController opponentCombatController = hitObject.GetComponent<CharacterCombatController>();
				if (opponentCombatController != null) {
					Harm(opponentCombatController);
				}
			}
		}
		Explode();
	}
	
	private void Explode () {
		// Both a trigger hit and the timer can reach here, and the flag lets only the first one
		// run.
		if (dead) return;
		
		dead = true;
		
		Instantiate(brokenRockPrefab, transform.position, transform.rotation);
		
		// Only the Renderer components are destroyed, so the object stays but is hidden.
		foreach (Renderer ren in GetComponentsInChildren<Renderer>()) {
			Destroy(ren);
		}
		
		StopUsing();
		Deselect();
	}

	protected override IEnumerator OnDeselect () {
		RestartControls(opponentMeta);
		RestartControls(ownerMeta);
		Utils.SafeDestroy(camTarget);
		yield break;
	}
	
	void Update () {
		transform.position = Vector3.Lerp(startPosition, endposition, age.progress);
		
		// Lerp clamps progress, so the rock rests at the end point until this check explodes it.
		if (age.progress > 1.0f && !dead) {
			Explode();
		}
	}
	
	void StopControls(CharacterMeta fighter){
		fighter.PreventAll();
		fighter.Allow(MoveType.getHit);
		fighter.Allow(MoveType.block);
		fighter.Allow(MoveType.fallover);
		fighter.Allow(MoveType.gravity);
	}
	
	void RestartControls(CharacterMeta fighter){
		// Undoes StopControls: the four moves allowed there are prevented again before AllowAll.
		fighter.Prevent(MoveType.getHit);
		fighter.Prevent(MoveType.block);
		fighter.Prevent(MoveType.fallover);
		fighter.Prevent(MoveType.gravity);
		fighter.AllowAll();
	}
}
