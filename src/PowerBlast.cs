/*
 * A construct that each frame sits on spawnBone, nudged effectOffset toward the main camera, and
 * on projectile spawn instantiates the prefab there, hands it the owner, ignored colliders and
 * bone, and sets its range. Selecting grows the owner's arm effects and deselecting shrinks them.
 */
using System.Collections;
using UnityEngine;

public class PowerBlast : Construct {
	public Construct projectilePrefab;
	public float projectileRange = 6;
	public float effectOffset = 0.2f;

	protected ConstructProjectile projectile;
	private ArmEffect[] armEffects;

	private void Update () {
		trans.rotation = spawnBone.rotation;
		trans.position = spawnBone.position;
		// With effectOffset 0.2 the effect sits 0.2 units from the bone along the line to the
		// camera.
		trans.position += (Camera.main.transform.position - trans.position).normalized * effectOffset; 
	}

	protected override void OnSpawnProjectile ()
	{
		GameObject obj = (GameObject) Instantiate(projectilePrefab.gameObject, spawnBone.position, spawnBone.rotation);
		projectile = obj.GetComponentInChildren<ConstructProjectile>();
		projectile.Select(owner, ignoredColliders, spawnBone);
		projectile.range = projectileRange;
	}

	protected override IEnumerator OnSelect() {
		// Cached so OnDeselect shrinks the same arm effects that were grown.
		armEffects = owner.GetComponentsInChildren<ArmEffect>();
		foreach (ArmEffect arm in armEffects) {
			arm.Grow();
		}
		yield break;
	}
	
	protected override IEnumerator OnDeselect() {
		foreach (ArmEffect arm in armEffects) {
			arm.Shrink();
		}
		yield break;
	}
	
	protected override IEnumerator OnStartUsing() {
		if (useSounds.Length > 0) {
			string sound = Utils.PickRandom(useSounds);
			ManagedAudio.GetClip(sound).PlayOnce();
		}
		yield break;
	}
	
	protected override IEnumerator OnStopUsing() {
		yield break;
	}
}
