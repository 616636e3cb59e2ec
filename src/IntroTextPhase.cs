/*
 * Shows the opponent's pre-match monologue. DoActivate picks a dialogue ID based on whether the
 * player has faced this opponent before, optionally loads a voice clip, plays the monologue camera
 * pans and only then enables the component so OnGUI draws. AnimateText types the translated text
 * into a fixed box page by page and lowers the music while a voice plays. It completes the phase
 * after the last page and the end of the voice.
 */
using UnityEngine;
using System.Collections;
using System.Text;

public class IntroTextPhase : LevelPhase {

	public TargetedCameraScript cameraScript;
	
	public CameraCutType cut;
	
	public float cutDuration = 1f;
	
	protected Transform cameraTarget;
	
	protected Translator translator;
	
	public GUIStyle guiStyle;
	public GUIStyle boxGuiStyle;
	
	protected string introText;
	protected string screenText;
	
	private ManagedClip voice;
	private AudioSource voiceSrc;
	private bool playVoice = false;
	
	private CameraPanSequence panSequence;
	
	private Character opponent;
	
	/// <summary>
	/// This keeps OnGUI from drawing before DoActivate has set the opponent and the text.
	/// </summary>
	public override void Initialize () {
		enabled = false;
	}
	
	public override void OnActivate() {
		StartCoroutine("DoActivate");
	}
	
	private IEnumerator DoActivate() {
		
		if(translator == null) {
			translator = Localization.GetTranslator("localization");
			yield return Localization.WaitForTranslator();
		}
		
		opponent = GameObject.FindWithTag("Opponent").GetComponent<Character>();
		string introTextID = opponent.dialogueID;
		
		// Repeat matches use the revisit dialogue, swapped half the time for its "_alt" variant.
		if(PlayerSaveData.GetMatchesAgainst(opponent.nameID) > 0) {
			introTextID = opponent.dialogueRevisitID;
			if(Random.value < 0.5f) {
				introTextID += "_alt";
			}
		}
		
		introText = translator.Translate(introTextID);
		
		// The voice clip ID is the chosen dialogue ID, including any "_alt" suffix, with a
		// "voice_" prefix.
		string voiceID = "voice_"+introTextID;
		playVoice = ExternalSettings.GetSetting("setting_voiceover");
		
		if(playVoice) {
			voice = ManagedAudio.GetClip(voiceID);
		}
		
		GameObject cameraPans = GameObject.FindWithTag("CameraPans");
		CameraPanManager panManager = cameraPans.GetComponentInChildren<CameraPanManager>();
		panSequence = panManager.GetPanSequenceFor(LevelPhaseType.monologue);
		
		yield return panSequence.Play();
		
		enabled = true;
		
		StartCoroutine("AnimateText");
	}
	
	private IEnumerator AnimateText() {
		
		Music music = GameObject.FindWithTag("Music").GetComponent<Music>();
		
		if(playVoice && voice != null) {
			voiceSrc = voice.PlayOnce();
			music.Fade(0.3f, 0.2f);
		}
		
		float timePerCharacter = 0.02f;
		
		Rect box = Master2D.Rectangle("INTROTEXT");
		float textHeight = guiStyle.CalcHeight(new GUIContent(introText), box.width);
		// Page count is the full text height over the box height, rounded up; pages go on while text
		// is left, as a page holds whole lines and can take less than its height.
		int pages = (int) Mathf.Ceil(textHeight / box.height);
		
		int charNum = 0;
		
		// For a text 250 high in a box 100 high, Ceil gives 3 pages; the character test keeps the
		// loop going if wrapping needs more.
		for(int i=0; i<pages || charNum<introText.Length; i++) {
			
			StringBuilder sb = new StringBuilder(string.Empty, introText.Length);
			
			yield return null;
			
			for(int j=charNum; j<introText.Length; j++) {
				
				Timer t = new Timer(timePerCharacter);
				// Each character waits 0.02 seconds, and any key press cuts the wait short.
				while(t && !Input.anyKeyDown)
					yield return null;
				
				sb.Append(introText[j]);
				screenText = sb.ToString();
				
				float th = guiStyle.CalcHeight(new GUIContent(screenText), box.width);
				
				// The character that overflows the box is removed again and charNum is not
				// advanced, so that character opens the next page. The full page first waits up to
				// four seconds or until a key press.
				if(th > box.height) {
					sb.Remove(sb.Length-1, 1);
					screenText = sb.ToString();
					yield return null;
					
					t = new Timer(4f);
					while(t && !Input.anyKeyDown)
						yield return null;
					
					break;
				}
				
				charNum++;
			}
		}
		
		yield return null;
		
		Timer timer = new Timer(4f);
		while(timer && !Input.anyKeyDown)
			yield return null;
		
		if(playVoice && voice != null) {
			
			// A key press stops the voice early; the music volume is restored once the voice has
			// ended.
			while(voice.isRunning) {
				
				if(Input.anyKeyDown)
					voice.CleanUp(voiceSrc);
				
				yield return null;
			}
			
			music.Fade(1f, 0.5f);
		}
		
		completed = true;
		enabled = false;
	}
	
	private void OnGUI() {
		GUI.Label(Master2D.Rectangle("INTROTEXTFRAME"), string.Empty, boxGuiStyle);
		GUI.DrawTexture(Master2D.Rectangle("INTROPORTRAIT"), opponent.dialoguePortrait);
		Master2D.TextWithOutline(Master2D.Rectangle("INTROTEXT"), screenText, guiStyle);
	}
}
