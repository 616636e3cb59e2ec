/*
 * A two-handed staff that, each LateUpdate, lies on the line from the owner's left hand toward its
 * right hand, and marks itself non-lethal when use starts instead of running the inherited start
 * behaviour.
 */
using System.Collections;
using UnityEngine;

public class Staff : Sword {
	protected Transform leftHand;
	protected Transform rightHand;

	private void Start () {
		// Start needs an owner with a combat controller; Realign uses the hands it stores.
		CharacterCombatController owner_controller = owner.GetComponentInChildren<CharacterCombatController>();
		leftHand = owner_controller.leftSpawnpoint;
		rightHand = owner_controller.rightSpawnpoint;
	}
	
	protected override IEnumerator OnStartUsing()
	{
		SetNonLethal();
		yield break;
	}
	
	private void LateUpdate () {
		Realign();
	}
	
	private void Realign () {
		trans.position = leftHand.position;
		trans.forward = (rightHand.position - leftHand.position).normalized;
	}
}
