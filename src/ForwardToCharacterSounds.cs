/*
 * Passes each sound call through to the first CharacterSounds on this object or its children,
 * found at Start; calls made before Start, or with none found, hit a null reference.
 */
using UnityEngine;

public class ForwardToCharacterSounds : MonoBehaviour {
	[HideInInspector]
	public CharacterSounds charSounds;
	
	void Start() {
		charSounds = GetComponentInChildren<CharacterSounds>();
	}
	
	public void PlayFootstepSoundLeft () {
		charSounds.PlayFootstepSoundLeft();
	}
	
	public void PlayFootstepSoundRight () {
		charSounds.PlayFootstepSoundRight();
	}
	
	public void PlayAttackSound() {
		charSounds.PlayAttackSound();
	}
	
	public void PlayHurtSound () {
		charSounds.PlayHurtSound();
	}
	
	public void PlayJumpSound () {
		charSounds.PlayJumpSound();
	}

	public void PlayFallOverSound () {
		charSounds.PlayFallOverSound();
	}
	
	public void PlayChargeSound() {
		charSounds.PlayChargeSound();
	}
	
	public void PlaySmirkSound () {
		charSounds.PlaySmirkSound();
	}
}
