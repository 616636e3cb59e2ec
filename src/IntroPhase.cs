/*
 * Plays the level intro. The screen starts fully faded and fades in while PlaySequence waits for
 * level setup, crossfades to the match music and plays the intro camera pans before completing.
 * Both fighters have their controls disabled meanwhile, and blockPause is cleared shortly after
 * the phase completes or fails.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class IntroPhase : LevelPhase {
	
	protected List<CameraPanToTarget> scripts;
	private CameraScript currentScript;
	
	private CameraPanSequence panSequence;
	
	protected CombatPhase combatPhase;
	
	private Music music;
	
	public bool blockPause = true;
	
	public IntroPhase() {
	}
	
	public override void Initialize () {
		
		Fader.Maxxed();
		FaderOnGUI.Clear();
		
		return;
	}
	
	public override void OnActivate() {
		
		Fader.Maxxed();

		music = GameObject.FindWithTag("Music").GetComponent<Music>();
		combatPhase = GameObject.FindWithTag("CombatPhase").GetComponent<CombatPhase>();
		
		Character player = GameObject.FindWithTag("Player").GetComponent<Character>();
		Character enemy = GameObject.FindWithTag("Opponent").GetComponent<Character>();
		
		player.SetControls(false, this);
		enemy.SetControls(false, this);
		
		StartCoroutine("PlaySequence");
		Fader.FadeIn(1f);
	}
	
	private IEnumerator PlaySequence() {
		
		yield return LevelInitialization.WaitUntilReady();
		// One extra frame passes after level setup reports ready before the music and pan objects
		// are used.
		yield return null;
		
		// A single stage name selects the alternative match music; every other level gets the
		// in-progress track.
		string musicClip = LoadingScreen.menuToLoad == "Stage03 - Hangar - Dr Hammondv2" ? "music_match_hammond" : "music_match_inprogress";
		
		music.CrossFadeMusic(musicClip, 1f, 0f);
		
		GameObject cameraPans = GameObject.FindWithTag("CameraPans");
		CameraPanManager panManager = cameraPans.GetComponent<CameraPanManager>();
		panSequence = panManager.GetPanSequenceFor(LevelPhaseType.intro);
		
		yield return panSequence.Play();
		
		completed = true;
	}
	
	public override void OnFailure() {
		StartCoroutine("WaitAndUnblockPause");
	}
	
	public override void OnCompleted() {
		StartCoroutine("WaitAndUnblockPause");
	}
	
	private IEnumerator WaitAndUnblockPause() {
		if(!blockPause)
			yield break;
		yield return new WaitForSeconds(0.1f);
		blockPause = false;
	}
}
