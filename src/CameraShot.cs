using System;
using UnityEngine;
using System.Collections.Generic;

//The CameraShot class is for any shot that happens during a CameraPanSequence.
//CameraPanSequences are for the various shots that have to happen sequentially in a cut scene, such as an intro
//Note: if you have an event that you wish to occur at the same instant that a camera pan occurs (perhaps the audio, etc)
//	set the event's trigger time to 0.0.
[Serializable]
public class CameraShot {
	[Serializable]
	public class MessageTrigger {
		public float 			triggerTime;
		public string			messageName;
		/// <summary>
		/// The tag of the object that gets the message.
		/// </summary>
		public string 			targetTag = string.Empty;
		private GameObject 		_target;
		
		public GameObject target { get { return _target; } }
		
		public void GetTarget() {
			if (targetTag != string.Empty) {
				_target = GameObject.FindWithTag(targetTag);
			}
		}
	}
	
	/// The evaluation function of the path the camera will follow for the shot
	public TargetedCameraScript		cameraScript;
	
	// the type of easing the shot will follow
	public EasingType				easingType;
	
	/// The subject the shot focuses on (the player the opponent or neither)
	public CharacterCameraTargets.CameraSubject	subject;
	
	/// The layer the camera will be looking at the scene from
	public int						layer = 4;
	
	/// The kind of cut the camera uses to get to this shot
	public CameraCutType			cutType = CameraCutType.hardcut;
	
	/// How long the camera will be cutting/easing/fading to this shot
	public float					cutDuration = 0.5f;
	
	/// the length of the camera focusing on this shot
	public float					shotDuration = 2;
	
	/// If a character is the subject, this is the body part the camera looks at.  If no character is the subject, this field is ignored.
	public TargetLocator.Location	target = TargetLocator.Location.chest;
	
	/// whether or not the camera will continue looking at the location as the character is moving throughout the shot
	public bool 					keepFollowingTarget = true;
	
	/// Events that happen within this shot (for example, audio that should happen right when the camera shot begins)
	public List<MessageTrigger> 	events = new List<MessageTrigger>(); 
	
	/// Looks up the target objects of all events in this shot
	public void GetMessageTriggerTargets() {
		foreach (MessageTrigger trigger in events) {
			trigger.GetTarget();
		}
	}
}
