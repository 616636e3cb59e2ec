/*
 * A sword variant that follows spawnBone through an added FollowBone component and, on projectile
 * spawn, instantiates the prefab at _spawnBone and selects its Construct with the owner and
 * ignored colliders.
 */
using UnityEngine;

public class StaffShooting : Sword {
	public Construct projectilePrefab;
	public Transform projectileSpawn;

	private void Start () {
		FollowBone follower = gameObject.AddComponent<FollowBone>();
		follower.bone = spawnBone;
	}

	protected override void OnSpawnProjectile ()
	{
		GameObject obj = (GameObject) Instantiate(projectilePrefab.gameObject, _spawnBone.position, _spawnBone.rotation);
		Construct projectile = obj.GetComponentInChildren<Construct>();
		projectile.Select(owner, ignoredColliders, _spawnBone);
	}
}
