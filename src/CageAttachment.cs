/*
 * Attachment that broadcasts EnterFreezeMode when use starts and ExitFreezeMode when use stops,
 * but only to a victim tagged Player; other victims get no message.
 */
using UnityEngine;
using System.Collections;

public class CageAttachment : ConstructAttachment {
	protected override IEnumerator OnStartUsing(){
		if(victim.tag == "Player"){
			victim.BroadcastMessage("EnterFreezeMode", SendMessageOptions.DontRequireReceiver);
		}
		yield break;
	}
	
	protected override IEnumerator OnStopUsing(){
		if(victim.tag == "Player"){
			victim.BroadcastMessage("ExitFreezeMode", SendMessageOptions.DontRequireReceiver);
		}
		yield break;
	}
}
