using UnityEngine;
using System.Collections;

public class LoadingScreen : MonoBehaviour {

	public string mouseOver = "mouseover";
	public string clickSound = "mouseclick";

	/// <summary>
	/// Element that will to fade once the loading has finished.
	/// </summary>
	public Logo logo;
	public LevelLoading screen;
	public LeaderBoard leaderboard;
	public Controls controls;

	private Texture2D loadingText;

	private GUIStyle textStyle;
	
	private float guiAlpha;

	/// <summary>
	/// Debug information only
	/// </summary>
	public static bool debugLoadTimes;
	public Texture2D barFG;

	// Used to communicate with the next scene
	public static string menuToLoad = null;

	/// <summary>
	/// Average stream progress over every scene in baseSet plus menuToLoad, each from 0 to 1. With
	/// one base scene fully streamed and the menu at 0.5, this gives (1 + 0.5) / 2 = 0.75. In debug
	/// mode the fake timer drives the bar instead.
	/// </summary>
	public float progress { get {
		if (!debugLoadTimes) {
			float progress = 0f;
			foreach (string level in baseSet) {
				progress += Application.GetStreamProgressForLevel(level);
			}
			progress += Application.GetStreamProgressForLevel(menuToLoad);
			progress /= baseSet.Length + 1.0f;
			
			return progress;
		}
		else
			return timer.progress;
	} }

	/// <summary>
	/// Scenes that always must be loaded
	/// </summary>
	public string[] baseSet = new string[] { "_MenuBackground" };
	/// <summary>
	/// The default menu to load if no main menu specified
	/// </summary>
	public string defaultMenuToLoad = "_LevelSelection";
	/// <summary>
	/// Seconds to wait until begining fade-in.
	/// If set to 0, doesn't loads the level automatically - waits for the player to push the Continue button.
	/// </summary>
	public float waitBeforeFade = .5f;

	/// <summary>
	/// Duration of the fade effect when this screen pops in.
	/// </summary>
	public float fadeInTime = 1.5f;

	/// <summary>
	/// Duration of the fade effect when this screen fades out and start loading the game.
	/// </summary>
	public float fadeOutTime = .5f;

	/// <summary>
	/// Elements to be destroyed before loading of the maps.
	/// </summary>
	public GameObject[] destroyBeforeLoad;

	public HUDIcon background;

	/// <summary>
	/// Used to animate in debug mode
	/// </summary>
	private Timer timer;
	
	IEnumerator Start () {
		if (debugLoadTimes)
			timer = new Timer(3.0f);


		if (menuToLoad == null)
			menuToLoad = defaultMenuToLoad;

		// CheckLoading starts before the component is disabled. Coroutines keep running on a
		// disabled component, so it still watches progress or proceed.
		StartCoroutine("CheckLoading");
		background.alpha = 0f;

		// Keeps OnGUI from drawing until FadeIn re-enables it after waitBeforeFade. FadeAndLoad
		// also checks this flag.
		enabled = false;

		yield return LevelInitialization.WaitUntilReady();

		manager = GameObject.FindWithTag("ButtonManager").GetComponent<ButtonManager>();

		// A zero waitBeforeFade means manual mode, so the Continue and Back buttons are registered
		// only then.
		if (waitBeforeFade == 0f)
		{
			manager.SubscribeButton("LOADSCREEN_CONTINUE_BUTTON", mouseOver, clickSound);
			manager.SubscribeButton("LOADSCREEN_BACK_BUTTON", mouseOver, clickSound);
		}

		translator = Localization.GetTranslator("localization");
		yield return Localization.WaitForTranslator();
		StartCoroutine("FadeIn");



		TextGenerator tg = GameObject.FindWithTag("TextGenerator").GetComponent<TextGenerator>();
		loadingText = tg.GetText(translator.Translate("loading"), 35, new Vector2(2, 2));

		textStyle = new GUIStyle();
		textStyle.imagePosition = ImagePosition.ImageLeft;
		textStyle.alignment = TextAnchor.MiddleCenter;

	}

	IEnumerator FadeIn()
	{
		guiAlpha = 0.0f;

		yield return new WaitForSeconds(waitBeforeFade);
		enabled = true;
		
		if (logo)
			logo.FadeTo(1f, fadeInTime);
		
		if (screen)
			screen.FadeIn();

		if (leaderboard)
			leaderboard.FadeIn(fadeInTime);
		
		Timer t = new Timer(fadeInTime);
		
		while(t)
		{
			background.alpha = t.progress;
			guiAlpha = t.progress;
			yield return null;
		}
		
		// Snap to the end values, since the last timer step may stop short of 1.
		guiAlpha = 1f;
		background.alpha = 1f;
	}
	
	private bool proceed;
	private bool goingBack;
	private bool toGame;
	private Translator translator;

	void OnGUI()
	{
		if (guiAlpha > 0.0f)
		{
			GUI.color = new Color(1.0f, 1.0f, 1.0f, guiAlpha);

			// In manual mode, Continue replaces the loading bar once streaming reaches 1.
			// Otherwise the text and bar are drawn.
			if (waitBeforeFade == 0f && progress >= 1f)
			{
				if (!goingBack && !proceed && MenuButton.RenderButton(manager, "LOADSCREEN_CONTINUE_BUTTON", translator.Translate("play")))
				{
					proceed = true;
					toGame = true;
				}
			}
			else
			{
				GUI.Label(Master2D.Rectangle("LOADING_TEXT"), loadingText, textStyle);
				Master2D.Image("LOADINGBAR");
				Utils.SimpleStatBar(Master2D.Rectangle("LOADINGBAR"), barFG, progress, Utils.DrainDirection.left);
			}

			// Back sends the player to level selection. Setting proceed releases CheckLoading,
			// which then starts FadeAndLoad.
			if (waitBeforeFade == 0f && !goingBack && !proceed && MenuButton.RenderButton(manager, "LOADSCREEN_BACK_BUTTON", translator.Translate("back")))
			{
				menuToLoad = "_LevelSelection";
				goingBack = true;
				proceed = true;

			}
		}	

	}

	public static void LoadLevel(string s)
	{
		Utils.LoadScene(s);
	}

	IEnumerator SelfDestruct()
	{
		yield return null;
		Object.Destroy(gameObject);
	}

	IEnumerator FadeAndLoad()
	{

		if (logo)
			logo.FadeTo(0f, fadeOutTime);

		// If the screen never became visible, there is nothing to fade out, so the fade step is
		// skipped.
		if (enabled)
		{
			Timer t = new Timer(fadeOutTime);
			float from = guiAlpha;
			float to = 0f;
			
			if (leaderboard)
				leaderboard.FadeOut(fadeOutTime);

			if (screen)
				screen.FadeOut(fadeOutTime);
			
			if (controls)
				controls.FadeOut(fadeOutTime);

			// toGame is set only by Continue, and only that path fades the whole screen out.
			if (toGame)
			{
				FaderOnGUI.Clear();
				FaderOnGUI.FadeOut(fadeOutTime);
			}

			while(t)
			{
				background.alpha = Mathf.Lerp(from, to, t.progress);
				guiAlpha = Mathf.Lerp(from, to, t.progress);
				yield return null;
			}
			
			background.alpha = to;
			guiAlpha = to;
		}

		// Destroy objects that aren't used anymore
		
		foreach (GameObject go in destroyBeforeLoad)
			Object.Destroy(go);

		if (manager != null)
		{
			manager.UnsubscribeButton("LOADSCREEN_CONTINUE_BUTTON");
			manager.UnsubscribeButton("LOADSCREEN_BACK_BUTTON");
		}

		// Object.Destroy takes effect at the end of the frame. Waiting one frame lets those
		// objects go before the new scenes are added.
		yield return null;


		// Ask unity to load the scenes additively
		foreach (string s in baseSet)
			Application.LoadLevelAdditive(s);

		Application.LoadLevelAdditive(menuToLoad);

		// This object is removed one frame after the additive loads are requested.
		StartCoroutine("SelfDestruct");
	}

	/// <summary>
	/// Manual mode waits for a button press. Otherwise it waits until every scene has finished
	/// streaming.
	/// </summary>
	IEnumerator CheckLoading()
	{

		// Wait until load is complete
		if (waitBeforeFade == 0) 
		{
			while(proceed == false)
				yield return null;
		} 
		else 
		{
			while(progress < 1.0f)
				yield return null;
		}


		StartCoroutine("FadeAndLoad");
	}
	private ButtonManager manager;

}
