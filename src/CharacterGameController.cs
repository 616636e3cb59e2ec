/*
 * Reads buttons and the analog vector from another InputProvider once per frame, and adds press
 * and release edges on top. The first call in a frame swaps the current pressed list into memory
 * and clears it. That call comes from Update or from any getter. It then re-reads every GameButton
 * from collectFrom and skips blocked ones. GetButtonDown and GetButtonUp compare this frame's list
 * against the previous frame's. A blocked button reads as released until it is unblocked.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class CharacterGameController : InputProvider {
	public InputProvider collectFrom;
	public float analogThreshold = 0.001f;
	protected List<GameButton> buttonMemory = new List<GameButton>();
	protected List<GameButton> pressedButtons = new List<GameButton>();
	protected Vector2 inputVector = Vector2.zero;
	protected List<GameButton> buttons = new List<GameButton>();
	protected List<GameButton> blockedButtons = new List<GameButton>();
	protected int lastUpdate = -1;

	protected void Awake() {
		// Every enum value is listed once here, so CollectInput can poll each button without
		// knowing the enum.
		foreach (int val in Enum.GetValues(typeof(GameButton))) {
			GameButton b = (GameButton)((int)Enum.ToObject(typeof(GameButton), val));
			buttons.Add(b);
		}
	}
	
	private void Update() {
		CollectInput();
	}	
	
	//* blocking buttons: if a button is block, GetButton always returns false.
	public void BlockButton(GameButton button) {
		if (!blockedButtons.Contains(button)) {
			blockedButtons.Add(button);
		}
	}
	
	public void UnblockButton(GameButton button) {
		if (blockedButtons.Contains(button)) {
			blockedButtons.Remove(button);
		}
	}
	
	protected void CollectInput() {
		// Guarding on the frame count makes repeated calls within a frame harmless; a second swap
		// in the same frame would empty the memory and lose every down or up edge.
		if (lastUpdate == Time.frameCount) {
			return;
		}
		
		SwapInputMemory();
		foreach (GameButton b in buttons) {
			if (collectFrom.GetButton(b) && !blockedButtons.Contains(b)) {
				pressedButtons.Add(b);
			}
		}
		inputVector = collectFrom.GetAnalogInput();
		lastUpdate = Time.frameCount;
	}
	
	protected void SwapInputMemory() {
		// Swapping the two lists reuses their storage: buttonMemory now holds last frame's
		// presses, and the old memory list is cleared to become this frame's list.
		List<GameButton> lst = buttonMemory;
		buttonMemory = pressedButtons;
		pressedButtons = lst;
		pressedButtons.Clear();
		inputVector = Vector2.zero;
	}
	
	public bool GetButtonDown(GameButton b) {
		CollectInput();
		if (pressedButtons.Contains(b) && !buttonMemory.Contains(b)) {
			return true;
		}
		return false;
	}
	
	public bool GetButtonUp(GameButton b) {
		CollectInput();
		if (!pressedButtons.Contains(b) && buttonMemory.Contains(b)) {
			return true;
		}
		return false;
	}
	
	public override bool GetButton(GameButton b) {
		CollectInput();
		return pressedButtons.Contains(b);
	}

	public override Vector2 GetAnalogInput() {
		CollectInput();
		return inputVector;
	}
}
