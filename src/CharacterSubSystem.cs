/*
 * Base for character components. Start fetches the CharacterGameController and Character on the
 * same GameObject and then calls Initialize, so subclasses set up in Initialize, where both
 * references are set.
 */
using UnityEngine;

public abstract class CharacterSubSystem : MonoBehaviour {
	protected CharacterGameController input;
	protected Character character;

	void Start() {
		input = GetComponent<CharacterGameController>();
		character = GetComponent<Character>();
		Initialize();
	}
	
	protected virtual void Initialize() {
	}
}
