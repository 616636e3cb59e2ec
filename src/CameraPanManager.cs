using System;

using UnityEngine;
using System.Collections.Generic;

/// A simple class that can be used to map pan sequences to events.
/// It manages two types of panning:
/// 	Intro pans: these are pans you want to start the game with (for intros)
///			-There is a field to put the intro pan sequence into
///		
///		Counting pans: these are pans used during the 3-2-1 at the beginning of rounds
///			-there is a list for these, one per round
///		
///		Monologues: these pans are used during character monologues
///			-there is a field designated for this.
public class CameraPanManager : MonoBehaviour {
	/// <summary>
	/// Serialized so that round-to-sequence pairs can be edited in the inspector.
	/// </summary>
	[Serializable]
	public class SequenceForRound {
		public CameraPanSequence panSequence;
		public int roundNumber = 1;
	}
	public CameraPanSequence introPanSequence;
	public CameraPanSequence monologueSequence;
	/// <summary>
	/// The argument only presets capacity; the list itself starts empty.
	/// </summary>
	public List<SequenceForRound> countdownSequences = new List<SequenceForRound> (3);
	
	public CameraPanSequence GetPanSequenceFor(LevelPhaseType phaseType) {
		// Round 0 matches no roundNumber set by default, so countdown falls back to the first
		// entry.
		return GetPanSequenceFor (phaseType, 0);
	}
	
	/// Gets the pan sequence for the indicated phase type and round number.
	/// Intro pans and monologue pans only have one assigned pan, so this ignores the round number for those.
	public CameraPanSequence GetPanSequenceFor(LevelPhaseType phaseType, int round) {
		if (phaseType == LevelPhaseType.intro) {
			return introPanSequence;
		}
		
		if (phaseType == LevelPhaseType.monologue) {
			return monologueSequence;
		}
		
		// Any phase other than intro, monologue and countdown leaves this list empty, and the
		// fallback below throws.
		List<SequenceForRound> list = new List<SequenceForRound> ();
		if (phaseType == LevelPhaseType.countdown) {
			list = countdownSequences;
		}
		
		foreach (SequenceForRound seq in list) {
			if (seq.roundNumber == round) {
				return seq.panSequence;
			}
		}
		
		// if we didn't find one, just return the first member of the list.
		// for now, this should be the 1 of 3 list
		return list [0].panSequence;
	}
}
