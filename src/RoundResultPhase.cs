/*
 * Handles the end of a round and scores it. Once a side has won the match, it saves the result
 * against the opponent and shows the win or lose screen. Otherwise it fades out, resets every
 * phase under the match structure and starts restartPhaseOnFinish for the next round.
 */
using UnityEngine;
using System.Collections;

public class RoundResultPhase : LevelPhase {
	
	public string loadOnFinished = "_LevelSelection";
	
	public LevelPhase restartPhaseOnFinish;
	
	protected GameObject _winner;
	protected GameObject _loser;
	
	protected CombatPhase combatPhase;
	private ButtonManager manager;
	
	public RoundResultPhase() {
		
	}
	
	private	void Awake () {
		StartCoroutine ("DoManager");
	}
	
	/// <summary>
	/// Waits for level setup so that the button manager can be found.
	/// </summary>
	private IEnumerator DoManager () {
		yield return LevelInitialization.WaitUntilReady();
		
		manager = GameObject.FindWithTag("ButtonManager").GetComponent<ButtonManager>();
		manager.allowKeyboardSelect = false;
	}
	
	public override void Initialize() {
		combatPhase = GameObject.FindWithTag("CombatPhase").GetComponent<CombatPhase>();
	}
	
	public override void OnActivate() {
		StartCoroutine("Activate");
	}
	
	private IEnumerator Activate() {
		
		Fader.Clear();
		
		if(combatPhase.matchWinner != null)
			GameObject.FindWithTag("Music").GetComponent<Music>().FadeOutAll(1f);
		
		// This is computed before scoring and is true only when the player has won the match.
		bool victory = combatPhase.matchWinner == combatPhase.player;
		
		yield return Scoring.instance.CalculateScores(
			combatPhase.player,
			combatPhase.enemy,
			combatPhase.roundWinner == combatPhase.player
		);

		if(combatPhase.matchWinner != null) {
			
			string opponentName = combatPhase.enemy.GetComponent<Character>().nameID;
			
			PlayerSaveData.SetMatchResultAgainst(opponentName, victory, Scoring.instance.xp);
			
			ResultScreen result = GameObject.FindWithTag("ResultScreen").GetComponent<ResultScreen>();
			
			if(victory) {
				result.Win(combatPhase.enemy);
			}
			else {
				result.Lose(combatPhase.enemy);
			}
		}
		else {
			
			yield return Fader.FadeOut(1f);
			
			if(combatPhase.matchWinner == null) {
				
				// Reset all phases
				LevelPhase[] phases = GameObject.FindWithTag("MatchStructure").GetComponentsInChildren<LevelPhase>();
				// Reset reruns each phase's OnStart, so Initialize runs again; for a CombatPhase
				// that spawns new fighters for the next round.
				foreach(LevelPhase lp in phases) {
					lp.Reset();
				}
				
				yield return null;
				
				restartPhaseOnFinish.running = true;
				Fader.FadeIn(1f);
			}
		}
		
		
	}
}
