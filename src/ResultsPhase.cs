/*
 * Fades the screen back in over one second when the phase is activated.
 */
using UnityEngine;

public class ResultsPhase : LevelPhase {
	
	public ResultsPhase () {
		
	}
	
	public override void OnActivate() {
		Fader.FadeIn(1f);
	}
}
