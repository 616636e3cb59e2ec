/*
 * Attachment that snaps to its attachment bone on init and then follows it every LateUpdate until
 * broken is set.
 */
using UnityEngine;

public class ChainWrapAttachment : ConstructAttachment {
	protected bool broken = false;
	
	protected override void InitAttachment(){
		trans.position = attachmentBone.position;
		trans.rotation = attachmentBone.rotation;
		base.InitAttachment();
	}
	
	void LateUpdate(){
		if(broken){
			return;
		}
		
		trans.position = attachmentBone.position;
		trans.rotation = attachmentBone.rotation;
	}
}
