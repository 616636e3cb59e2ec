/*
 * Sticks a construct onto a character and freezes it. The victim is found among the spawn bone's
 * parents, and the construct is placed on that bone or on a TargetLocator location. The victim
 * gets the "EnterFreeze" message, loses the preventMoves moves and plays attach or stuck
 * animations. SlowlyDie counts duration down and then deselects, and OnDeselect undoes the freeze
 * through Unfreeze.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ConstructAttachment : Construct {
	public FollowBone connectionObject;
	public float duration = 6.0f;
	public float slowDownPercentage = 0.5f;
	protected Character victim;
	public string[] attachingAnimations;
	public string[] stuckAnimations;
	protected string attachingAnim = string.Empty;
	protected string stuckAnim = string.Empty;
	public TargetLocator.Location victimAttachmentLocation = TargetLocator.Location.setByProjectile;
	protected Transform attachmentBone;
	protected List<string> runningAnims = new List<string>();
	protected bool freezing = true;
	
	/// <summary>
	/// This override has no yield, so its whole body runs the moment Select calls it; the returned
	/// base enumerator then ends at once.
	/// </summary>
	protected override IEnumerator OnSelect() {
		victim = Utils.GetComponentInParents<Character>(spawnBone);
		attachmentBone = spawnBone;
		if(victimAttachmentLocation != TargetLocator.Location.setByProjectile) {
			attachmentBone = victim.GetComponent<TargetLocator>().GetTarget(victimAttachmentLocation);
		}
		transform.position = attachmentBone.position;
		victim.BroadcastMessage("EnterFreeze", this, SendMessageOptions.DontRequireReceiver);
		if(connectionObject) {
			connectionObject.bone = spawnBone;
			transform.up = victim.transform.right;
		}
		else {
			transform.rotation = victim.transform.rotation;
		}
		
		foreach(MoveType mt in preventMoves) {
			victim.meta.Prevent(mt);
		}

		if(attachingAnimations.Length > 0) {
			TriggerAnimation(Utils.PickRandom(attachingAnimations));
		}
		
		if(stuckAnimations.Length > 0) {
			TriggerAnimation(Utils.PickRandom(stuckAnimations));
		}
		
		// Started by name, so it could also be stopped by name.
		StartCoroutine("SlowlyDie");
		
		InitAttachment();
		
		return base.OnSelect();
	}
	
	protected virtual void InitAttachment() {
		
	}
	
	protected override IEnumerator OnDeselect() {
		Unfreeze();
		return base.OnDeselect();
	}
	
	public void Unfreeze() {
		if(!freezing)
			return;
		foreach(MoveType mt in preventMoves) {
			victim.meta.Allow(mt);
		}
		
		// Each StopAnimation call removes the first entry from the list, so this loop ends once
		// the list is empty.
		while(runningAnims.Count > 0) {
			StopAnimation(runningAnims[0]);
		}
		
		victim.BroadcastMessage("ExitFreeze");
	}
	IEnumerator SlowlyDie() {
		while(duration > 0.0f) {
			// The public duration field itself is counted down, so the value set in the inspector
			// is used up.
			duration -= Time.deltaTime;
			yield return null;
		}
		Deselect();
	}
	
	void TriggerAnimation(string anim) {
		if(victim.animation[anim] == null)
			return;
		victim.animation[anim].normalizedTime = 0.0f;
		victim.animation.CrossFade(anim);
		runningAnims.Add(anim);
		// ClampForever animations would hold on their last frame, so a watcher stops them once
		// normalizedTime reaches 1.
		if(victim.animation[anim].wrapMode == WrapMode.ClampForever) {
			StartCoroutine(AutoStopAnimation(anim));
		}
		else {
			victim.animation.CrossFade(anim);
		}
	}
	
	void StopAnimation(string anim) {
		victim.animation.Blend(anim, 0.0f);
		runningAnims.Remove(anim);
	}
	
	IEnumerator AutoStopAnimation(string anim) {
		AnimationState state = victim.animation[anim];
		while(state.normalizedTime < 1.0f) {
			yield return null;
		}
		StopAnimation(anim);
	}
}
