/*
 * Chooses the locomotion animation from how the transform actually moved. Start launches
 * CheckState, a coroutine that runs once per frame and takes the per-frame displacement of
 * localPosition. From that displacement it classifies speed as idle, walk or run, horizontal
 * direction against the facing, and vertical direction. A nonzero hold count suppresses the choice
 * for that many frames. Otherwise an animation set by ForceAnimation is used once, and failing
 * that FindAnimation decides from the classification and the grounded state. A changed choice is
 * cross-faded in, and an empty or unknown one fades the current animation out instead.
 */
using System.Collections;
using UnityEngine;

public class CharacterMovementAnimation : MonoBehaviour 
{
	public enum MovementType { none=0, idle=1, walk=2, run=3 };
	public enum HorizontalDirection { none=0, forward=1, backward=2 };
	public enum VerticalDirection { none=0, up=1, down=2 };
	
	protected MovementType currentType = MovementType.none;
	protected HorizontalDirection currentDirectionH = HorizontalDirection.none;
	protected VerticalDirection currentDirectionV = VerticalDirection.none;
	// These objects as cached. Every Component is actually stored in an array. Unity will have to do a look-up in that array every time you call transform or GetComponent, or Every time the C# script is written to use GetComponent<SpeificType>() or, transform will also be fetched from a C# object wrapper.
	protected Character character;
	protected Transform cachedTransform;
	protected AudioSource sndsrc_move;
	protected string currentAnimation = string.Empty;
	
	public float idleThreshold = 0.1f;
	public float walkThreshold = 2.0f;
	
	public string walkAnimation;
	public string walkBackAnimation;
	public string runAnimation;
	public string runBackAnimation;
	public string idleAnimation;
	public string jumpUpAnimation;
	public string fallDownAnimation;

	protected string forcedAnimation = string.Empty;
	
	private int holdFrames = 0;
	public MovementType movementType { get { return currentType; } }
	public HorizontalDirection horizontalDirection { get { return currentDirectionH; } }
	public VerticalDirection verticalDirection { get { return currentDirectionV; } }
	
	protected Vector3 velocityVector = new Vector3();
	public Vector3 velocity { get { return velocityVector; } }
	protected Vector3 pos;
	
	private bool hasJump;
	public bool manageJump {
		get { return hasJump; }
		set { hasJump = value; }
	}
	
	private CharacterAnimationSets animationSets;
	
	private void Start() {
		character = GetComponentInChildren<Character>();
		cachedTransform = transform;
		pos = cachedTransform.localPosition;
		// Jump handling is on only when both the up and down animation names are set.
		hasJump = !string.IsNullOrEmpty(jumpUpAnimation) && 
					!string.IsNullOrEmpty(fallDownAnimation);

		character.animation.CrossFade(idleAnimation);
		
		StartCoroutine("CheckState");
	}

	void ResetAll() {
		gameObject.GetComponentInChildren<Animation>().Stop();
	}
	
	public void Hold(int frames) {
		holdFrames = frames;
	}
	
	IEnumerator CheckState() {
		while (true) {
			Vector3 newPos = cachedTransform.localPosition;
			velocityVector = newPos-pos;
			currentType = FindType();
			currentDirectionH = FindDirectionHorizontal();
			currentDirectionV = FindDirectionVertical();
			
			string correctAnimation = string.Empty;
			// A disabled script still updates velocity and directions for other readers but
			// requests no animation, which fades the current one out.
			if (enabled) {	// Discard this script if disabled
				// While holding, the requested animation stays empty, so any locomotion animation
				// is blended out and nothing replaces it; a pending forced animation waits until
				// the hold ends.
				if (holdFrames > 0) {
					holdFrames--;
				} else if (forcedAnimation != string.Empty) {
					correctAnimation = forcedAnimation;
					forcedAnimation = string.Empty;
				} else {
					correctAnimation = FindAnimation();
				}
			}

			if ((correctAnimation != currentAnimation) || character.animation.Changed(this)) {
				// A name the Animation component does not contain is treated like an empty
				// request.
				if (character.animation[correctAnimation] == null) {
					correctAnimation = string.Empty;
				}
				
				
				if (correctAnimation == string.Empty) {
					if (!string.IsNullOrEmpty(currentAnimation)) {
						character.animation.Blend(currentAnimation, 0.0f);
					}
				} else {
					character.animation.CrossFade(correctAnimation);
				}
				currentAnimation = correctAnimation;
			} 
			
			
			// The sample is taken every frame, so velocityVector is always a one-frame
			// displacement rather than a rate.
			pos = newPos;
			yield return null;
		}
	}

	private MovementType FindType() 
	{
		//*WARNING: TIME.DELTATIME USAGE
		float speed = velocityVector.magnitude / Time.deltaTime;
		if (speed < idleThreshold) {
			return MovementType.idle;
		} else if (speed < walkThreshold) {
			return MovementType.walk;
		} else {
			return MovementType.run;
		}
	}
	
	private HorizontalDirection FindDirectionHorizontal() {
		Vector3 vel = Utils.FlattenY(velocityVector);
		// Horizontal movement under 0.01 units per frame (squared 0.0001) counts as no direction.
		if (vel.sqrMagnitude < 0.0001f) {
			return HorizontalDirection.none;
		}
		
		if (Vector3.Dot(cachedTransform.forward, velocityVector) > 0) {
			return HorizontalDirection.forward;
		} else {
			return HorizontalDirection.backward;
		}
	}
	
	private VerticalDirection FindDirectionVertical() {
		// Vertical movement under 0.01 units per frame counts as none.
		if (Mathf.Abs(velocityVector.y) < 0.01f) {
			return VerticalDirection.none;
		}
		
		if (velocityVector.y > 0) {
			return VerticalDirection.up;
		} else { // <=
			return VerticalDirection.down;
		}
	}
	
	private string FindAnimation() {
		string anim = string.Empty;
		
		// Idle speed wins before the grounded check, so a nearly still airborne character also
		// gets the idle animation.
		if (currentType == MovementType.idle) {
			anim = idleAnimation;
		} else if (character.groundedChecker.isGrounded) {
			if (currentDirectionH == HorizontalDirection.forward) {
				if (currentType == MovementType.walk) {
					anim = walkAnimation;
				} else if (currentType == MovementType.run) {
					anim = runAnimation;
				}
			} else if (currentDirectionH == HorizontalDirection.backward) {
				if (currentType == MovementType.walk) {
					anim = walkBackAnimation;
				} else if (currentType == MovementType.run) {
					anim = runBackAnimation;
				}
			} else {
				// Grounded and faster than idle but with no horizontal direction, e.g. moving only
				// vertically, still shows idle.
				anim = idleAnimation;
			}
		} else { // (!grounded)
			
			// Airborne with jump animations, rising plays jumpUp and anything else plays fallDown;
			// without them the result is empty, so the current animation fades out.
			if (hasJump) {
				if (currentDirectionV == VerticalDirection.up) {
					anim = jumpUpAnimation;
				} else {
					anim = fallDownAnimation;
				}
			} else {
				anim = (string.IsNullOrEmpty(fallDownAnimation) || !hasJump) ? 
					string.Empty : 
					fallDownAnimation;
			}
		}
		return anim;
	}
	
	/// <summary>
	/// Consumed by the next CheckState pass after any hold, then cleared, so it must be set again
	/// every frame to persist.
	/// </summary>
	public void ForceAnimation(string anim) {
		forcedAnimation = anim;
	}
}
