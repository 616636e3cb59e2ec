/*
 * Construct that, when its projectile spawns, creates a projectile construct at the spawn bone and
 * selects it with the same owner and ignored colliders. Selecting it makes every ArmEffect on the
 * owner grow, and deselecting it shrinks the same set.
 */
using UnityEngine;
using System.Collections;

public class Cage : Construct {
	public Construct projectilePrefab;
	public float effectOffset = 0.2f;
	
	ArmEffect[] armEffects;
	
	protected override void OnSpawnProjectile(){
		GameObject obj = (GameObject)Instantiate(projectilePrefab.gameObject, _spawnBone.position, _spawnBone.rotation);
		Construct construct = obj.GetComponentInChildren<Construct>();
		construct.Select(owner, ignoredColliders, _spawnBone);
	}
	
	protected override IEnumerator OnSelect(){
		armEffects = owner.GetComponentsInChildren<ArmEffect>();
		foreach(ArmEffect arm in armEffects){
			arm.Grow();
		}
		yield break;
	}
	
	protected override IEnumerator OnDeselect(){
		// Uses the array cached in OnSelect, so OnSelect must run first.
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
