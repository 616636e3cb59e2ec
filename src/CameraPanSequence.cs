using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// The camera pan sequence class is for generic camera moves (mostly in a combat stage) where the stages must be sequential
/// Intros for fights have a fixed series of shots along with audio and other events, and this class is what does that
/// its IEnumerator function uses a for-loop as a foreach thing, so you can't start playing it multiple times or insert/delete shots (yet.)
public class CameraPanSequence : MonoBehaviour {
	public List<CameraShot> shots;
	
	private bool 			completed;
	private int 			index;
	private CameraShot 		currentShot;
	private CameraControl 	cameraControl;
	private Controls		controls;
	private bool			playing;
	
	public bool canSkip = true;
	
	void Start() {
		// Both tagged objects must exist when this starts, or it throws.
		cameraControl = GameObject.FindWithTag("CameraSystem").GetComponentInChildren<CameraControl>();
		controls = GameObject.FindWithTag("ControlInfo").GetComponentInChildren<Controls>();
	}
	
	
	public Coroutine Play() {
		// A second Play while one is running waits for it instead of starting again.
		if (!playing) {
			return StartCoroutine ("PlaySequence");
		} else {
			return StartCoroutine ("WaitForFinish");
		}
	}
	
	IEnumerator WaitForFinish() {
		while (playing) {
			yield return null;
		}
	}
	
	IEnumerator PlaySequence() {
		playing = true;
		
		GameObject player = GameObject.FindWithTag ("Player");
		GameObject enemy = GameObject.FindWithTag ("Opponent");
	
		
		
		
		// For each pan
		foreach (CameraShot currentShot in shots) {
			//Set camera script's duration to the shot's duration.
			currentShot.cameraScript.duration = currentShot.shotDuration;
			
			// if we need to set up a subject
			if (currentShot.subject != CharacterCameraTargets.CameraSubject.none) {
				// find our subject character, based on our enum
				GameObject subject = null;
				if (currentShot.subject == CharacterCameraTargets.CameraSubject.player) {
					subject = player;
				} else if (currentShot.subject == CharacterCameraTargets.CameraSubject.opponent) {
					subject = enemy;
				}
				
				// check that we found the subject
				if (subject) {
					// point the camera at the chosen location on the subject
					currentShot.cameraScript.target = subject.GetComponentInChildren<TargetLocator>().GetTarget(currentShot.target);
				}
			}
			
			// A shot that doesn't keep following looks at where the target is now, then no longer tracks it.
			if (!currentShot.keepFollowingTarget) {
				if (currentShot.cameraScript.target) currentShot.cameraScript.targetPosition = currentShot.cameraScript.target.position;
				currentShot.cameraScript.target = null;
			}
			
			Timer t = new Timer(currentShot.shotDuration);
			
			// foreach event, sent a message to the specified target
			foreach (CameraShot.MessageTrigger mt in currentShot.events) {
				// make the events go on their own schedule, concurrently with the rest of the timing
				StartCoroutine ("SendMessage", mt);
			}
			
			// The cut can never run longer than the shot it leads into.
			currentShot.cutDuration = Mathf.Clamp (currentShot.cutDuration, 0, currentShot.shotDuration);
			
			//Proceed the camera move
			if (currentShot.cutType == CameraCutType.easing) {
				
				// An eased cut is waited on, so the shot timer runs during the cut and not after
				// it.
				yield return cameraControl.CrossFade (currentShot.cameraScript, currentShot.cutDuration, 5, currentShot.easingType);
				
				
			} else {
				cameraControl.HardCut(currentShot.cameraScript, 5);
				
			}
						
			// Wait for shot's duration
			bool	skip	=	false;
			while( (bool)t && !skip ) 
			{
			//Only allow skip if canSkip is enabled, and also ignore skip if it has "Pause" button pressed
				skip =	canSkip && Input.anyKeyDown && !Input.GetButtonDown("Pause") && !controls.paused;
				yield return null;
			}
			
			// A skip ends the whole sequence.
			if (skip) {
				break;
			}
		}
		
		
		// Only reset on normal exit, so stopping this coroutine from outside leaves Play stuck
		// waiting.
		playing = false;
	}

	/// SendMessage should be called for each shot - the message is sent to a specific object one time only
	IEnumerator SendMessage(CameraShot.MessageTrigger mt) {
		yield return new WaitForSeconds(mt.triggerTime);
		mt.GetTarget ();
		// RequireReceiver logs an error when no component handles the message.
		mt.target.SendMessage(mt.messageName, SendMessageOptions.RequireReceiver);
	}

}
