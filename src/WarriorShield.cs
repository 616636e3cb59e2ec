/*
 * Each frame, moves and turns the shield blendWeight of the way from the owner toward spawnBone;
 * with 0.15, a bone 10 units away gives 1.5.
 */
using UnityEngine;

public class WarriorShield : ConstructShield {
	
	public float blendWeight = 0.15f;
	
	void Update () {
		trans.position = Vector3.Lerp(owner.transform.position, spawnBone.transform.position, blendWeight);
		trans.rotation = Quaternion.Slerp(owner.transform.rotation, spawnBone.transform.rotation, blendWeight);
	}
}
