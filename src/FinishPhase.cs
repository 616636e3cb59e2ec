/*
 * Waits five seconds, fades out over one second and waits one more second, then sets the static
 * isFinished flag and completes the phase.
 */
using UnityEngine;
using System.Collections;

public class FinishPhase : LevelPhase {
	
	public FinishPhase() {
	}
	
	public static bool isFinished = false;
	
	public override void OnActivate() {
		StartCoroutine("GotoResults");
	}
	
	private IEnumerator GotoResults() {
		yield return new WaitForSeconds(5f);
		yield return Fader.FadeOut(1f);
		yield return new WaitForSeconds(1f);
		isFinished = true;
		completed = true;
	}
	
}
