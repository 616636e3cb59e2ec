/*
 * Two-handed melee construct held at the right hand and pointed at the left. It harms enemy
 * characters it touches, and while in use it saws at the constructs that are freezing the owner.
 * OnStartUsing starts HackHoldMode, which waits for the usage animation to pass hackBreakpoint,
 * freezes it, and rocks normalizedTime around that point while the attack loop is audible. It also
 * starts Attack, which harms each freezing attachment's destructable in turn while the construct
 * is lethal. OnStopUsing ends the rocking and silences the loop; OnResumeUsing lets use continue
 * only before the breakpoint.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Chainsaw : Construct {
	public Transform leftGrip;
	public Transform rightGrip;
	
	bool _spark = true;
	
	public float hackBreakpoint = 0.51f;
	public float hackInterval = 0.03f;
	public float hackSpeed = 0.3f;
	public float damageTimer = 0.1f;
	
	protected ConstructTrigger constructTrigger;
	
	public GameObject sparks;
	
	protected Transform leftHand;
	protected Transform rightHand;
	
	protected float currentBarrelSpeed = 0.0f;
	
	protected AnimationState state;
	
	bool interruptHackMode;
	
	ManagedClip activeClip;
	ManagedClip startAttackClip;
	AudioSource idleSrc;
	AudioSource activeSrc;
	
	Character character;
	
	void Start(){
		activeClip = ManagedAudio.GetClip("construct_chainsaw_attack");
		startAttackClip = ManagedAudio.GetClip("construct_chainsaw");
		
		constructTrigger = this.GetComponentInChildren<ConstructTrigger>();
		CharacterCombatController controller = owner.GetComponentInChildren<CharacterCombatController>();
		leftHand = controller.leftSpawnpoint;
		rightHand = controller.rightSpawnpoint;
		character = owner.GetComponentInChildren<Character>();
		// HackHoldMode and OnResumeUsing read and drive this first usage animation.
		state = character.animation[usageAnimations[0]];
		SetNonLethal();
		
		// The loop starts playing here at zero desired volume; HackHoldMode raises it and
		// OnStopUsing lowers it again.
		activeSrc = activeClip.PlayLooping();
		activeClip.desiredVolume = 0.0f;
		
		// _spark starts true, so this assignment really runs and turns the sparks off.
		this.spark = false;
	}

	bool spark {
		set {						
			// Skips the component walk when the value has not changed, since Attack sets it every
			// frame.
			if(_spark == value){
				return;
			}
			_spark = value;
			
			ParticleRenderer[] rens = sparks.GetComponentsInChildren<ParticleRenderer>();
			foreach(ParticleRenderer ren in rens){
				ren.enabled = value;
			}
			ParticleEmitter[] emts = sparks.GetComponentsInChildren<ParticleEmitter>();
			foreach(ParticleEmitter emt in emts){
				emt.emit = value;
			}
		}
	}

	void LateUpdate(){
		Realign();
	}

	protected override IEnumerator OnSelect(){
		yield return null;
	}
	
	protected override IEnumerator OnDeselect(){
		if(activeSrc == null || activeClip == null)
			yield break;
		
		activeClip.CleanUp(activeSrc);
	}
	
	protected override IEnumerator OnStartUsing(){
		SetNonLethal();
		startAttackClip.PlayOnce();
		StartCoroutine("HackHoldMode");
		// Stopping first means only one Attack runs per use.
		StopCoroutine("Attack");
		StartCoroutine("Attack");
		yield break;
	}
	
	protected override IEnumerator OnStopUsing(){
		interruptHackMode = true;
		activeClip.desiredVolume = 0.0f;
		yield break;
	}
	
	protected override void OnInterrupt(){
		if(activeClip != null && activeSrc != null){
			activeClip.CleanUp(activeSrc);
		}
	}
	
	protected override bool OnResumeUsing(){
		if(interrupted){
			return false;
		}
		
		// Resuming is allowed only before the animation passes the breakpoint; clearing the flag
		// lets a HackHoldMode that is still waiting go on into the rocking loop.
		if(state.normalizedTime <= Mathf.Clamp(hackBreakpoint, 0.0f, 1.0f)){
			interruptHackMode = false;
			return true;
		}
		
		return false;
	}
	
	IEnumerator Attack(){
		// A null or empty list ends the attack at once.
		List<ConstructAttachment> cats = character.combat.currentlyFreezingConstructs;
		if(cats == null || cats.Count == 0){
			yield break;
		}
		
		foreach(ConstructAttachment cat in cats){
			DestructableObject dest = Utils.GetComponentInParents<DestructableObject>(cat.transform);
			// Hacks at each attachment until it is gone, then at the next.
			while(dest){
				bool hit = false;
				// While the construct is not lethal, the loop keeps waiting frame by frame on the
				// same attachment with the sparks off.
				if(isLethal){
					if(dest){
						dest.Harm(damage);
						hit = true;
					}
					if(hit){
						this.CameraShake();
					}
				}
				
				// Sparks show only on frames that dealt damage.
				this.spark = hit;
				yield return null;
			}
		}
	}
	
	void OnTriggerEnter(Collider other){
		GameObject whatWeTouched = other.gameObject;
		if(whatWeTouched.tag == "Player" || whatWeTouched.tag == "Opponent"){
			if(whatWeTouched.tag != owner.tag){
				CharacterCombatController ourTarget = whatWeTouched.GetComponent<CharacterCombatController>();
				if(ourTarget != null){		
					Harm(ourTarget);
				}
			}
		}
	}

	void Realign(){
		trans.position = rightHand.position;
		// Forward runs from the right hand to the left, so the blade lines up with both hands.
		trans.forward = (leftHand.position - rightHand.position).normalized;
	}

	IEnumerator HackHoldMode(){
		interruptHackMode = false;
		
		bool reversed = false;
		while(state.normalizedTime <= Mathf.Clamp(hackBreakpoint, 0.0f, 1.0f)){
			yield return null;
		}
		
		if(interruptHackMode){
			yield break;
		}
		
		float speed = state.speed;
		
		// From here the animation is driven by hand: it is frozen while normalizedTime moves at
		// hackSpeed per second between the breakpoint and the breakpoint plus hackInterval. With
		// the defaults that is 0.51 to 0.54, about 0.1 seconds per sweep.
		state.speed = 0.0f;
		activeClip.desiredVolume = 1.0f;
		while(!interruptHackMode){
			if(reversed){
				while(state.normalizedTime >= Mathf.Clamp(hackBreakpoint, 0.0f, 1.0f) && !interruptHackMode){
					state.normalizedTime -= hackSpeed * Time.deltaTime;
					yield return null;
				}
			} else {
				while(state.normalizedTime <= Mathf.Clamp(hackBreakpoint + hackInterval, 0.0f, 1.0f) && !interruptHackMode){
					state.normalizedTime += hackSpeed * Time.deltaTime;
					yield return null;
				}
			}
			reversed = !reversed;
		}
		
		// Restores the speed captured before the freeze once use stops.
		state.speed = speed;
	}
	
	
	#region editor
	
	void OnDrawGizmos(){
		if(trans){
			// Red while lethal, green otherwise.
			Color col = isLethal ? Color.red : Color.green;
			col.a = 0.1f;
			Gizmos.color = col;
			Gizmos.DrawSphere(trans.position, 1.0f);
		}
	}
	
	#endregion
}
