/*
 * A sword construct that follows spawnBone and damages opposing characters inside its trigger
 * while it is lethal. The trigger callbacks keep a list of enemies currently inside. CheckHit hits
 * everyone in that list at the moment lethality switches on, and OnTriggerEnter hits newcomers
 * while already lethal. Deselecting tears down particles and physics and waits for the weapon
 * trail to clear.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Sword : Construct {
	
	public string[] swooshSounds;
	
	
	/// <summary>
	/// Only objects tagged Player or Opponent, with a tag different from the owner's, are tracked.
	/// </summary>
	List<CharacterCombatController> insiders = new List<CharacterCombatController>();
	
	void Start () {
		var follow = gameObject.AddComponent<FollowBone>();
		follow.bone = spawnBone;
		
		StartCoroutine(CheckHit());
	}
	
	bool wasLethal = false;
	IEnumerator CheckHit () {
		while (true) {
			// Only the false-to-true edge triggers hits, so a target staying inside is hit once
			// per lethal period.
			if (isLethal && !wasLethal) {
				foreach (var ccc in insiders) {
					Harm(ccc);
				}
			}
			wasLethal = isLethal;
			yield return null;
		}
	}
	
	void OnTriggerEnter (Collider other) {
		GameObject go = other.gameObject;
		if (go.tag == "Player" || go.tag == "Opponent") {
			if (go.tag != owner.tag) {
				CharacterCombatController ccc = go.GetComponent<CharacterCombatController>();
				if (ccc != null) {
					insiders.Add(ccc);
					// A target entering while lethal is hit here, since CheckHit only fires on the
					// edge.
					if (isLethal) {
						Harm(ccc);
					}
				}
			}
		}
	}
	
	void OnTriggerExit (Collider other) {
		GameObject go = other.gameObject;
		if (go.tag == "Player" || go.tag == "Opponent") {
			if (go.tag != owner.tag) {
				CharacterCombatController ccc = go.GetComponent<CharacterCombatController>();
				if (ccc != null) {
					insiders.Remove(ccc);
				}
			}
		}
	}
	
	void PlaySwoosh () {
		if (swooshSounds != null) {
			ManagedAudio.GetClip(Utils.PickRandom(swooshSounds)).PlayOnce(transform.position);
		}
	}
	
	protected override void OnBreakFreeze () {
		// Every DestructableObject under the owner's currently freezing constructs takes this
		// sword's damage.
		var freezing = owner.GetComponent<Character>().combat.currentlyFreezingConstructs;
		if (freezing != null && freezing.Count > 0) {
			foreach (var att in freezing) {
				var obj = att.GetComponentInChildren<DestructableObject>();
				if (obj) {
					obj.Harm(damage);
				}
			}
		}
	}
	
	protected override IEnumerator OnSelect () {
		yield break;
	}
	
	protected override IEnumerator OnDeselect () {
		DestroyParticleEmitters();
		DestroyPhysics();
		
		var trail = GetComponent<WeaponTrailRenderer>();
		if (trail) {
			trail.StopTrail();
			// Deselection completes only after the trail has faded.
			yield return trail.WaitUntilClear();
		}
	}
	
	protected override IEnumerator OnStartUsing () {
		// Each use starts non-lethal.
		SetNonLethal();
		yield break;
	}
	
	protected override IEnumerator OnStopUsing () {
		yield break;
	}
}
