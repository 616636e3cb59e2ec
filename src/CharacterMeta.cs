/*
 * Keeps a prevention counter for each MoveType, and a move is allowed only while its counter is
 * zero. Prevent increments and Allow decrements, so every Prevent from any system must be matched
 * by an Allow before the move is free again. ClearAll zeroes every counter at once. GetStates
 * formats the counters for the inspector field, refreshed while the object is selected in the
 * editor.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using System;

public class CharacterMeta : MonoBehaviour {
	protected Dictionary<MoveType, int> moves = new Dictionary<MoveType, int>();
	protected List<MoveType> allMoveTypes = new List<MoveType>();
	public string[] states = new string[0];
	
	void Awake() {
		foreach (int val in Enum.GetValues(typeof(MoveType))) {
			MoveType mt = (MoveType)((int)Enum.ToObject(typeof(MoveType), val));
			moves.Add(mt, 0);
			allMoveTypes.Add(mt);
		}
	}
	
	void ResetAll() {
		ClearAll();
	}
	
	public void Prevent(params MoveType[] types) {
		foreach (MoveType t in types) {
			moves[t]++;
		}
	}
		
	public void Allow(params MoveType[] types) {
		foreach (MoveType t in types) {
			// Clamped at zero, so an unmatched Allow is ignored; e.g. two Prevent(jump) then one
			// Allow leaves 1, and jump stays blocked.
			moves[t] = Mathf.Max(moves[t]-1, 0);
		}
	}
	
	public void Prevent(List<MoveType> types) {
		foreach (MoveType t in types) {
			Prevent(t);
		}
	}
		
	public void Allow(List<MoveType> types) {
		foreach (MoveType t in types) {
			Allow(t);
		}
	}
	
	public void PreventAll() {
		foreach (MoveType t in allMoveTypes) {
			// Gravity is exempt from PreventAll, though AllowAll still decrements its counter.
			if (t==MoveType.gravity) {
				continue;
			}
			Prevent(t);
		}
	}
	
	public void AllowAll() {
		foreach (MoveType t in allMoveTypes) {
			Allow(t);
		}
	}
	
	public void ClearAll() {
		foreach (MoveType t in allMoveTypes) {
			moves[t] = 0;
		}
	}
	
	public string[] GetStates() {
		string[] ret = new string[allMoveTypes.Count];
		for (int i=0; i<allMoveTypes.Count; i++) {
			MoveType type = allMoveTypes[i];
			ret[i] = type.ToString() + " allowed = " + IsAllowed(type) + " " + moves[type];
		}
		return ret;
	}
	
	void OnDrawGizmosSelected() {
		states = GetStates();
	}
	
	public bool IsAllowed(MoveType type) {
		return moves[type] == 0;
	}
}
