/*
 * Destructable whose death removes its joints, calls Break on its BreakStuff and deselects its
 * attachment two seconds later. If no joints are assigned, it collects every joint in its children
 * at start.
 */
using UnityEngine;
using System.Collections;

public class DestructableChain : DestructableObject {
	public Joint[] breakJoints;

	protected override void OnStart(){
		if(breakJoints == null || breakJoints.Length == 0){
			breakJoints = GetComponentsInChildren<Joint>();
		}
	}
	
	public override void Die(){
		StartCoroutine("BreakUpAndDie");
	}
	
	IEnumerator BreakUpAndDie(){
		foreach(Joint joint in breakJoints){
			Destroy(joint);
		}
		
		GetComponent<BreakStuff>().Break();
		
		yield return new WaitForSeconds(2.0f);
		
		attachment.Deselect();
	}
}
