/*
 * Answers GroundedChecker's grounded test with the assigned CharacterController's isGrounded flag,
 * which Unity sets from that controller's most recent Move.
 */
using UnityEngine;

public class PlayerGroundedChecker : GroundedChecker {
	public CharacterController controller;
	
	protected override bool IsGrounded() {
		return controller.isGrounded;
	}
}
