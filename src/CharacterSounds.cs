/*
 * Plays footstep and voice clips by name through ManagedAudio. Footsteps pick a random name from
 * their array each time. Voice lists work as a shuffle bag: Start copies each array into a list
 * keyed by that array. Each PlayVoice call then removes a random name from the list and refills it
 * once it is empty. No voice clip repeats until the whole list has played.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class CharacterSounds : MonoBehaviour {
	
	public GameObject leftFoot;
	public GameObject rightFoot;
	
	public string[] footstepSoundClips;
	public string[] hurtSounds;
	public string[] fallOverSounds;
	public string[] attackSounds;
	public string[] jumpSounds;
	public string[] smirkSounds;

	public float voicePitch = 1.0f;
	
	private Character character;
	
	Dictionary<string[], List<string>> copies;
	
	void Start() {
		MakeCopy(hurtSounds);
		MakeCopy(fallOverSounds);
		MakeCopy(attackSounds);
		MakeCopy(jumpSounds);
		MakeCopy(smirkSounds);
	}
	
	void MakeCopy(string[] soundList) {
		if (copies == null) {
			copies = new Dictionary<string[], List<string>>();
		}
		List<string> list = new List<string>();
		foreach (string s in soundList) {
			list.Add(s);
		}
		
		// Keyed by array reference; Dictionary.Add throws if two sound fields share one array, and
		// a null array throws in the loop above.
		copies.Add(soundList, list);
	}
		
	public void PlayFootstepSoundLeft () {
		string clip = Utils.PickRandom(footstepSoundClips);
		ManagedAudio.GetClip(clip).PlayOnce(leftFoot);
	}
		
	public void PlayFootstepSoundRight () {
		string clip = Utils.PickRandom(footstepSoundClips);
		ManagedAudio.GetClip(clip).PlayOnce(rightFoot);
	}
	
	public void PlayHurtSound () {
		PlayVoice(hurtSounds);
	}
	
	public void PlayChargeSound() {
		PlayVoice(attackSounds);
	}
	
	public void PlayAttackSound() {
		PlayVoice(attackSounds);
	}
	
	public void PlayFallOverSound () {
		PlayVoice(fallOverSounds);
	}
	
	public void PlaySmirkSound () {
		// Random.value is in [0, 1], so the smirk plays on roughly half the calls.
		if (UnityEngine.Random.value <= 0.5f) {
			PlayVoice(smirkSounds);
		}
	}

	public void PlayJumpSound () {
		PlayVoice(jumpSounds, 0.9f, 1.1f);
	}
	
	protected void PlayVoice (string[] soundList) {
		PlayVoice(soundList, 1.0f, 1.0f);
	}
	
	protected void PlayVoice (string[] soundList, float minPitch, float maxPitch) {
		if (soundList.Length == 0) {
			return;
		}
		
		// The lookup needs Start to have run; a list that was never copied throws here.
		List<string> remaining = copies[soundList];		
		string clip = Utils.PickRandomAndRemove(remaining);
		ManagedClip managedClip = ManagedAudio.GetClip(clip);
		AudioSource source = managedClip.PlayOnce(gameObject);
		// e.g. voicePitch 1.2 with the jump range 0.9 to 1.1 gives a pitch between 1.08 and 1.32.
		source.pitch = this.voicePitch * UnityEngine.Random.Range(minPitch, maxPitch);

		// Refilled right after the last name is taken, so the next call starts a fresh round.
		if (remaining.Count == 0) {
			foreach (string s in soundList) {
				remaining.Add(s);
			}
		}
	}
}
