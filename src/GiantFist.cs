/*
 * Weapon construct that grows every ArmEffect found under the owner when selected and shrinks them
 * on deselect; spawning a projectile instantiates projectilePrefab at the spawn bone and selects
 * the copy's Construct with this owner, its ignored colliders and the spawn bone.
 */
using UnityEngine;
using System.Collections;

public class GiantFist:Construct{

	public Construct projectilePrefab;
	ArmEffect[] armEffects;
	public float effectOffset=0.2f;

	protected override void OnSpawnProjectile(){
		GameObject fist=(GameObject)Instantiate(projectilePrefab.gameObject, _spawnBone.position, _spawnBone.rotation);
		Construct c=fist.GetComponentInChildren<Construct>();
		c.Select(owner, ignoredColliders, _spawnBone);
	}

	protected override IEnumerator OnSelect(){
		
		armEffects=owner.GetComponentsInChildren<ArmEffect>();
		foreach(ArmEffect arm in armEffects){
			arm.Grow();
		}
		yield break;
	}

	protected override IEnumerator OnDeselect(){
		// Uses the array cached by OnSelect, so OnSelect must have run before this.
		foreach(ArmEffect arm in armEffects){
			arm.Shrink();
		}
		yield break;
	}

	protected override IEnumerator OnStartUsing(){
		yield break;
	}

	protected override IEnumerator OnStopUsing(){
		yield break;
	}

}
