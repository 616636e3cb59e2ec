/*
 * Reports whether a button is still held. The constructor starts a coroutine that keeps held true
 * until a frame where the input no longer reports the button down.
 */
using UnityEngine;
using System.Collections;

public class HoldButtonChecker {
	InputProvider i;
	GameButton b;
	private bool held = false;
	
	public HoldButtonChecker(InputProvider input, GameButton button) {
		i = input;
		b = button;
		Coroutines.Run(Check());
	}
	
	IEnumerator Check () {
		held = true;
		while(i.GetButton(b)) {
			yield return null;
		}
		held = false;
	}
	
	/// <summary>
	/// Lets a checker be used directly as a condition, for example in a while loop.
	/// </summary>
	public static implicit operator bool(HoldButtonChecker checker) {
		return checker.held;
	}	
}
