/*
 * Gas bottle that, after the base impact handling, spawns explosionPrefab and removes itself on an
 * Effectful hit.
 */
using UnityEngine;

public class ThrownGasBottle:ThrownObject{

	public GameObject explosionPrefab;

	protected override void OnImpact(DamageResult result){
		base.OnImpact(result);

		if(result==DamageResult.Effectful){
			Instantiate(explosionPrefab, transform.position, Quaternion.identity);
			Utils.SafeDestroy(gameObject);
		}
	}
}
