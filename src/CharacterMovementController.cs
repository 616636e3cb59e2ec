/*
 * Drives one character's movement each frame. It moves the character along the fighting axis from
 * analog input, integrates vertical speed for gravity and jumps, and turns the character toward
 * the opponent. Button presses start side-step and jump coroutines, or float instead of jump in
 * flying mode. Each action is gated by CharacterMeta. The coroutines Prevent related moves when
 * they start and Allow them later, so other systems see the character as busy. Initialize runs
 * from the base class's Start and finds scene objects by tag.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CharacterMovementController : CharacterSubSystem 
{
	public string preJumpAnimation = "prejump";
	public string landingAnimation = "land";
	public string stepLeftAnimation = "stepLeft";
	public string stepRightAnimation = "stepRight";
	
	public float moveSpeed = 3f;
	public float sideStepSpeed = 5f;
	public float sideStepCooldown = 0.5f;
	public float jumpSpeed = 6f;
	public float flySpeed = 5f;
	public float reverseMultiplier = 0.8f;
	public float gravityMultiplier = 1f;
	public float flyingThreshold = 0.6f;
	public float floatSpeed = 5f;
	
	protected Vector2 inputVector = Vector2.zero;
	
	protected Vector3 forceVector = Vector3.zero;
	protected bool applyForce = true;
	
	protected CharacterMeta meta;
	protected float upwardSpeed;
	protected Transform cachedTransform;
	protected Transform _opponentTransform;
	public bool flying = false;
	
	protected Vector3 toOpponent {
		get { return opponentTransform.position - cachedTransform.position; }
	}

	protected Transform opponentTransform {
		get {
			if (_opponentTransform == null) {
				// Resolved lazily and re-queried while null: a character tagged Opponent targets
				// the player, any other targets the enemy.
				_opponentTransform = (gameObject.tag == "Opponent") ? combat.playerTrans : combat.enemyTrans;
			}
			return _opponentTransform;
		}
	}
	
	private FightingAxis fightingAxis;
	private float floatOffset;
	
	protected CombatPhase combat;
	
	protected float currMoveSpeed {
		get {
			float spd = flying ? flySpeed : moveSpeed;
			// Backward is taken from the animation script's last sampled direction; e.g. moveSpeed
			// 3 walking backward with reverseMultiplier 0.8 moves 2.4 units per second.
			if (character.movementAnimation.horizontalDirection == CharacterMovementAnimation.HorizontalDirection.backward) {
				spd *= reverseMultiplier;
			}
			return spd;
		}
	}

	protected bool grounded {
		get { return character.groundedChecker.isGrounded; }
	}
	
	private Timer jumpTimer;
	
	protected override void Initialize() {
		combat = GameObject.FindWithTag("CombatPhase").GetComponent<CombatPhase>();
		fightingAxis = GameObject.FindWithTag("FightingAxis").GetComponent<FightingAxis>();
		cachedTransform = transform;
		
		// check if in flight mode
		GameObject floatModeObject = GameObject.FindWithTag("FloatMode");
		FloatMode mode = null;
		if (floatModeObject) {
			mode = floatModeObject.GetComponent<FloatMode>();
			
			if (mode) {
				flying = (mode.mode == FloatMode.Mode.flying);
			}
			
			if (flying) {
				character.animation.currentMode = CharacterAnimationSets.AnimationMode.flying;
			}
		}
	}
	
	private void Update() {
		// forces a check to see if fightingAxis and opponentTransform are still in the scene. if not, stop trying to do move.
		if (!fightingAxis) {
			return;
		}
		if (!opponentTransform) {
			return;
		}
		
		
		inputVector = input.GetAnalogInput();
		
		bool doMove = character.meta.IsAllowed(MoveType.move);
		bool doSideStep = character.meta.IsAllowed(MoveType.sideStep);
		bool doJump = character.meta.IsAllowed(MoveType.jump);
		bool doRotate = character.meta.IsAllowed(MoveType.rotate);
		bool doGravity = character.meta.IsAllowed(MoveType.gravity);
		
		// Flying characters accumulate no gravity, and their vertical term is also multiplied by
		// zero below.
		if (!flying) {
			// A fall stops on the ground, so a later fall starts from rest; Jump overwrites it
			// with jumpSpeed.
			if (grounded && upwardSpeed < 0) {
				upwardSpeed = 0;
			}
			// e.g. gravity -9.81 with multiplier 1 lowers upwardSpeed by 9.81 per second of play
			// until the ground reset above.
			upwardSpeed += Physics.gravity.y * gravityMultiplier * Time.deltaTime;		
		}
		
		Vector3 move = fightingAxis.xAxis * inputVector.x * currMoveSpeed * Time.deltaTime;
		Vector3 jump = Vector3.up * upwardSpeed * Time.deltaTime * ((flying)?0:1);
		// Move and gravity are gated separately, so a character whose move is prevented still
		// falls; both parts go into one Move call.
		character.controller.Move((doMove	? move : Vector3.zero) + 
							 	  (doGravity? jump : Vector3.zero));

		if (doRotate) {
			Vector3 rotVector = Utils.FlattenY(opponentTransform.position - cachedTransform.position);
			// The squared-length guard avoids normalizing a near-zero vector when both characters
			// stand at the same spot in the ground plane.
			if (rotVector.sqrMagnitude > 0.001f) {
				cachedTransform.forward = Vector3.Slerp(cachedTransform.forward, rotVector.normalized, Time.deltaTime*13);	// How fast a character straightens up to enemy.
			}
		}
		
		// Either up or down starts a step; SideStep picks the side from whether up is held.
		if (input.GetButtonDown(GameButton.down) || input.GetButtonDown(GameButton.up)){
			if (doSideStep) {
				SideStep();
			}
		}
		
		if (input.GetButtonDown(GameButton.jump) && doJump) {
			if (!flying) {
				Jump();
			} else if (!jumpTimer) {
				jumpTimer = new Timer(1.2f);
				StopCoroutine("Float");
				StartCoroutine("Float");
			}							
		}
	}
	
	IEnumerator Float() {
		RaycastHit hit; 
		// The ray starts 10 units above the character and reaches 100 units down on the named
		// layer; its hit height is the base the float offset is added to.
		Physics.Raycast(cachedTransform.position + Vector3.up*10, -Vector3.up, out hit, 100, Utils.GetLayer("andEnvironment"));
		float baseOffset = hit.point.y;
				
		while (input.GetButton(GameButton.jump) && jumpTimer) {			
			// Rising continues while jump is held and jumpTimer tests true, with the offset
			// clamped between 0 and 2.5.
			floatOffset = Mathf.Clamp(floatOffset + floatSpeed * Time.deltaTime, 0, 2.5f); // The height of the fly.
			Vector3 pos = cachedTransform.position;
			pos.y = baseOffset + floatOffset;
			character.controller.Move(pos - cachedTransform.position);
			yield return null;
		}
		
		jumpTimer = new Timer(1.0f);
		// Descends at floatSpeed back to the base; e.g. from 2.5 at speed 5 this takes about half
		// a second.
		while (floatOffset > 0) {
			floatOffset = Mathf.Clamp(floatOffset  - floatSpeed * Time.deltaTime, 0, 2.5f);
			Vector3 pos = cachedTransform.position;
			pos.y = baseOffset + floatOffset;
			character.controller.Move(pos - cachedTransform.position);
			yield return null;
		}
		floatOffset = 0;
	}
	
	Coroutine SideStep() {
		Side side;
		if (input.GetButton(GameButton.up)) {
			side = Side.up;
		} else { // down
			side = Side.down;
		} 
		return StartCoroutine(SideStepImpl(side));
	}
	
	protected bool sideStepping = false;
	IEnumerator SideStepImpl (Side direction) {
		// The flag makes a step requested during another step, or during its cooldown, exit at
		// once.
		if (sideStepping) {
			yield break;
		}
		sideStepping = true;
		
		// Matched by the Allow below on both the finished and interrupted paths, so the counters
		// stay balanced.
		character.meta.Prevent(MoveType.move, MoveType.jump, MoveType.crouch);
		string anim = (direction == Side.up) 
					? stepLeftAnimation
					: stepRightAnimation;
		AnimationState state = character.animation[anim];
		state.normalizedTime = 0;
		// Side.up uses the stepLeft clip and moves along +zAxis; Side.down uses stepRight along
		// -zAxis.
		int side = (direction == Side.up) ? 1 : -1;
		string idleAnim = character.movementAnimation.idleAnimation;

		bool interrupted = false;
		character.animation.CrossFade(anim);
		// The step runs until 90% of the clip, and ends early without cooldown if sideStep becomes
		// prevented meanwhile.
		while (state.normalizedTime < 0.9f) {			
			if (character.meta.IsAllowed(MoveType.sideStep)) {		
				Vector3 movement = side * fightingAxis.zAxis * sideStepSpeed * Time.deltaTime;	
				character.controller.Move(movement);
				// Forcing idle every frame stops the locomotion script from choosing walk or run
				// for the sideways movement.
				character.movementAnimation.ForceAnimation(idleAnim);
			} else {
				interrupted = true;
				break;
			}
			
			yield return null;
		}
		character.animation.Blend(anim, 0);
		character.movementAnimation.ForceAnimation(idleAnim);
		character.meta.Allow(MoveType.move, MoveType.jump, MoveType.crouch);		
		if (!interrupted) {
			// sideStepping stays true through the cooldown, so steps requested then are ignored.
			yield return new WaitForSeconds(sideStepCooldown);
		}
		sideStepping = false;
	}

	Coroutine Jump() {
		return StartCoroutine("JumpImpl");
	}
	
	IEnumerator JumpImpl () {
		// Rechecked when the coroutine starts, since it is started after the Update check.
		if (!character.meta.IsAllowed(MoveType.jump) || !grounded) {
			yield break;
		} 
		// These stay prevented through the whole jump and are released by Land.
		character.meta.Prevent(MoveType.jump, MoveType.crouch, MoveType.sideStep, MoveType.fallover);
		character.animation.CrossFade(preJumpAnimation);
		AnimationState runningAnim = character.animation[preJumpAnimation];
		// Upward speed is applied only after the prejump clip has fully played.
		while (runningAnim.normalizedTime < 1.0f) {
			yield return null;
		}
		character.animation.Blend(preJumpAnimation, 0);
		upwardSpeed = jumpSpeed;
		
		// The character must first leave the ground and then touch it again before landing starts.
		while (grounded) {
			yield return null;
		}
		while (!grounded) {
			yield return null;
		}
		StartCoroutine(Land());
	}
	
	IEnumerator Land() {
		if (!grounded) {
			yield break;
		}
		character.animation.CrossFade(landingAnimation);
		AnimationState anim = character.animation[landingAnimation];
		// Moves are re-allowed at 40% of the landing clip, so a new jump can begin before the clip
		// ends.
		while (anim.normalizedTime < 0.4f) {
			yield return null;
		}
		
		character.meta.Allow(MoveType.jump, MoveType.crouch, MoveType.sideStep, MoveType.fallover);
		
		while (anim.normalizedTime < 1.0f) {
			yield return null;
		}
		character.animation.Blend(landingAnimation, 0);
	}
}
