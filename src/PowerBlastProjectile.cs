/*
 * A projectile that flies straight at constant speed, aimed from the owner's facing toward the
 * opposing character's chest (or its root when no TargetLocator exists), turned by at most
 * aimingAngleLimit degrees. Any trigger contact harms an opposing character and then deselects the
 * projectile.
 */
using System.Collections;
using UnityEngine;

public class PowerBlastProjectile : ConstructProjectile {
	
	public float speed = 5.0f;
	public float aimingAngleLimit = 10.0f;

	protected Transform opponentTrans;

	protected override void InitProjectile() {
		GameObject opponent;
		if (owner.tag == "Player") {
			opponent = GameObject.FindGameObjectWithTag("Opponent");
		} else {
			opponent = GameObject.FindGameObjectWithTag("Player");
		}
		
		TargetLocator targetModule = opponent.GetComponent<TargetLocator>();
		opponentTrans = targetModule == null ? opponent.transform : targetModule.chest;
		
		Vector3 toOpponent = opponentTrans.position - trans.position;
		// With the 10 degree limit, a target 30 degrees off the owner's facing yields a course 10
		// degrees toward it; the zero magnitude delta keeps a unit direction.
		trans.forward = Vector3.RotateTowards(owner.transform.forward, toOpponent.normalized, Mathf.Deg2Rad * aimingAngleLimit, 0);
		
		StartCoroutine(Move());
	}

	private void OnDrawGizmosSelected () {
		if (!opponentTrans) return;
		Gizmos.color = Color.red;
		Gizmos.DrawSphere(transform.position, 0.2f);
	
		Gizmos.color = Color.blue;
		Gizmos.DrawSphere(opponentTrans.position, 0.3f);
	
		Gizmos.DrawLine(trans.position, opponentTrans.position);
	}
	
	protected IEnumerator Move () {
		while (true) {
			trans.position += trans.forward * speed * Time.deltaTime;
			yield return null;
		}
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
		// Reached for every trigger contact, including the owner and scenery; the tag check above
		// only keeps the owner from being harmed.
		Deselect();
	}
}
