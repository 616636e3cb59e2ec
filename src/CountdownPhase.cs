/*
 * Runs the pre-round countdown. Activation finds the round settings and fighters, shows the HUD if
 * there is one, locks both fighters' controls and starts StartProcedure. That coroutine plays the
 * countdown camera pans for the current round while StartFlightMode runs alongside. It then writes
 * a training or battle heading into the first text slot and starts CountDown, which steps through
 * the texts and marks the phase completed.
 */
using UnityEngine;
using System.Collections;

public class CountdownPhase : LevelPhase {
	
	public float timeBetweenBeeps = 1f;
	public CameraCutType cut = CameraCutType.hardcut;
	public float cutDuration = 1f;
	public EasingType easingType;
	public TargetedCameraScript cameraScript;
	public CameraCutType cutBackToGame = CameraCutType.hardcut;
	public EasingType cutBackEasingType;
	public float cutBackDuration = 1f;
	public float floatModeCountdown = 5f;
	
	public Texture2D currentText;
	
	public string[] startupTextIDs;
	
	private TextGenerator textgen;
	private Translator translator;
	
	private CombatPhase combatPhase;
	private RoundSettings rounds;
	
	void Awake() {
		translator = Localization.GetTranslator("localization");
	}
	
	public override void OnActivate() {
		
		rounds = GameObject.FindWithTag("RoundSettings").GetComponent<RoundSettings>();
		
		// The phase is looked up only once; later activations reuse the stored reference.
		if(!combatPhase) {
			combatPhase = GameObject.FindWithTag("CombatPhase").GetComponent<CombatPhase>();
		}
		
		Character player = GameObject.FindWithTag("Player").GetComponent<Character>();
		Character enemy = GameObject.FindWithTag("Opponent").GetComponent<Character>();
		
		GameObject hudObj = GameObject.FindWithTag("HUD");
		HUD hud = hudObj ? hudObj.GetComponent<HUD>() : null;
		
		if(hud) {
			hud.Show();
		}
		
		player.SetControls(false, this);
		enemy.SetControls(false, this);
		
		StartCoroutine("StartProcedure");
	}
	
	private IEnumerator StartProcedure() {
		
		Transform cameraPans = GameObject.FindWithTag("CameraPans").transform;
		CameraPanSequence cps = cameraPans.GetComponentInChildren<CameraPanManager>().GetPanSequenceFor(LevelPhaseType.countdown, rounds.roundNumber);
		
		StartCoroutine("StartFlightMode");
		
		yield return cps.Play();
		
		yield return Localization.WaitForTranslator();
		
		GameObject tmp = GameObject.FindWithTag("TextGenerator");
		textgen = tmp.GetComponent<TextGenerator>();
		
		// Slot 0 is overwritten on every run, so startupTextIDs must hold at least one entry.
		if(combatPhase.isTrainingMatch) {
			startupTextIDs[0] = translator.Translate("traininground") + " " + rounds.roundNumber;
		}
		else {
			startupTextIDs[0] = translator.Translate("prepareforbattle");
		}
		
		StartCoroutine("CountDown");
	}
	
	/// <summary>
	/// After floatModeCountdown seconds it applies the round's float mode, but only when that mode
	/// is flying and a FloatMode object exists.
	/// </summary>
	private IEnumerator StartFlightMode() {
		yield return new WaitForSeconds(floatModeCountdown);
		if(rounds.currentRoundSettings.floatMode == FloatMode.Mode.flying) {
			GameObject floMoObj = GameObject.FindWithTag("FloatMode");
			if(floMoObj) {
				FloatMode floatMode = floMoObj.GetComponent<FloatMode>();
				floatMode.mode = rounds.currentRoundSettings.floatMode;
			}
		}
	}
	
	private Texture2D GetText(string textID) {
		return textgen.GetText(translator.Translate(textID), 30, new Vector2(3f, -3f));
	}
	
	private IEnumerator CountDown () {
		
		// With three entries and timeBetweenBeeps 1, texts 0, 1 and 2 appear one second apart,
		// with no wait after the last.
		for(int i=0; i<startupTextIDs.Length; i++) {
			currentText = GetText(startupTextIDs[i]);
			if(i < startupTextIDs.Length - 1)
				yield return new WaitForSeconds(timeBetweenBeeps);
		}
		
		currentText = GetText(startupTextIDs[startupTextIDs.Length - 1]);
		// The phase is marked completed while the last text is still showing; the camera then
		// crossfades back, and the text is cleared a second later.
		completed = true;
		
		cameraControl.CrossFade(null, cutBackDuration, 5, cutBackEasingType);
		
		yield return new WaitForSeconds(1f);
		currentText = null;
	}
}
