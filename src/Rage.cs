/*
 * Enrages an AI character within a health band: once the level is ready it stores the brain's
 * attack timing and each construct slot's preferred range, then checks health every frame.
 * Entering rage divides the attack interval by the rage value, sets the attack duration limit,
 * scales slot ranges by rageAttackRangeFrac and plays a sound; leaving restores the stored values
 * and blocks rage from then on. Below a further threshold it switches the thrown object type for
 * good.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Rage:CharacterSubSystem{

	bool inRage;
	bool inEndStage;
	bool canRage=true;

	protected AIBrain brain;
	float origAttackInterval;
	float origAttackDurationLimit;
	Dictionary<ConstructSlot, float> constructRanges;

	public TargetedCameraScript rageCamera;
	public float rageStartHealthFrac=0.5f;
	public float rageEndHealthFrac=0.3f;
	public float endStageHealthFrac=0.2f;
	public float rageMultiplier=2f;
	public float rageAttackRangeFrac=0.5f;
	public float attackDurationLimit=2.0f;
	public float rageImpactFactor=2f;
	
	float xpFactor=1f;
	public int maxItemsInRage=20;
	int itemsRemaining=20;
	public string rageSoundID="hectorbeserktophase2";

	public ThrownObject.ThrownObjectType endStageObjectType=ThrownObject.ThrownObjectType.rangeDependent;

	public float rage{
		get{
			if(inRage){
				// With rageMultiplier 2 and xpFactor between 0.75 and 1 this yields 1.5 to 2,
				// always clamped to 1 through 3.
				return Mathf.Clamp(rageMultiplier*xpFactor, 1f, 3f);
			}else{
				return 1f;
			}
		}
	}

	public float impact{
		get{
			if(inRage){
				return rageImpactFactor;
			}else{
				return 1f;
			}
		}
	}

	public ThrownObject.ThrownObjectType objectType{
		get{
			if(inEndStage){
				return endStageObjectType;
			}else{
				return ThrownObject.ThrownObjectType.rangeDependent;
			}
		}
	}

	public void RegisterAttack(){
		if(!inRage){
			return;
		}

		itemsRemaining--;
	}

	protected override void Initialize(){
		
		float xpFrac=PlayerSaveData.xpFraction;
		// An xp fraction of 0 gives 0.75, and 1 gives 1.
		xpFactor=Mathf.Lerp(0.75f, 1f, xpFrac);

		StartCoroutine("WaitAndInit");
		itemsRemaining=maxItemsInRage;
	}
	

	IEnumerator WaitAndInit(){

		yield return LevelInitialization.WaitUntilReady();

		brain=GetComponent<AIBrain>();
		origAttackInterval=brain.attackInterval;
		origAttackDurationLimit=brain.attackDurationLimit;
		
		constructRanges=new Dictionary<ConstructSlot, float>();
		foreach(ConstructSlot cs in character.combat.constructSlots){
			constructRanges.Add(cs, cs.preferredRange);
		}

		StartCoroutine("MonitorHealth");
	}

	IEnumerator MonitorHealth(){
		while(true){
			float hp=character.stats.healthFrac;
			// With the defaults, rage starts when health is at most 0.5 but above 0.3; a drop past
			// 0.3 within one frame skips it, and leaving rage sets canRage false so it never
			// starts again.
			if(hp<=rageStartHealthFrac && hp>rageEndHealthFrac && !inRage){
				EnterRage();
			}
			if(hp<=rageEndHealthFrac && inRage){
				ExitRage();
			}

			if(hp<=endStageHealthFrac && !inEndStage){
				EnterEndStage();
			}
			yield return null;
		}
	}

	void EnterRage(){
		if(!canRage){
			return;
		}
		inRage=true;
		// For example, an original interval of 4 becomes 2 at a rage value of 2.
		brain.attackInterval=origAttackInterval/rage;
		brain.attackDurationLimit=attackDurationLimit;
		foreach(ConstructSlot c in character.combat.constructSlots){
			c.preferredRange=constructRanges[c]*rageAttackRangeFrac;
		}
		ManagedAudio.GetClip(rageSoundID).PlayOnce();

	}

	void ExitRage(){
		inRage=false;
		canRage=false;
		brain.attackInterval=origAttackInterval;
		brain.attackDurationLimit=origAttackDurationLimit;
		foreach(ConstructSlot c in character.combat.constructSlots){
			c.preferredRange=constructRanges[c];
		}
	}

	void EnterEndStage(){
		inEndStage=true;
	}
}
