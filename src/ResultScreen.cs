/*
 * Shows the end-of-fight result panel. The component stays disabled until Win or Lose calls
 * Launch, which blurs the camera, hides the HUD, freezes time and subscribes the buttons. OnGUI
 * then draws the level, outcome, score and XP. The buttons start Submit, which logs in to
 * Facebook, posts the score and reports back, or Skip, which uploads, fades out and returns
 * through the loading screen to level selection. While either runs, the _loading counter dims the
 * buttons and ignores clicks.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ResultScreen : MonoBehaviour {


	public string resultBG = "RESULT_BG";
	public string clickSound = "mouseclick";
	public string hoverSound = "mouseover";

	private Controls controls;

	private HelpButton help;

	public string titleElement;

	private Translator translator;

	private GUIStyle headerStyle;

	private FeedbackPanel feedback;
	private GUIStyle subscriptStyle;
	private GUIStyle xpStyle;
	private GUIStyle feedbackStyle;

	/// <summary>
	/// Chosen by Submit from the post result and carried out only after the buttons are subscribed
	/// again.
	/// </summary>
	private enum PostSubmitAction
	{
		DO_NOTHING = 0,
		RETRY,
		SKIP
	}

	/// <summary>
	/// Kept disabled so OnGUI draws nothing before Launch. Launch relies on `manager` and `help`,
	/// so it needs this method to have finished.
	/// </summary>
	IEnumerator Start()
	{
		enabled = false;
		translator = Localization.GetTranslator("localization");
		feedback = GetComponent<FeedbackPanel>();

		yield return Localization.WaitForTranslator();

		yield return LevelInitialization.WaitUntilReady();

		help = GameObject.FindWithTag("AudioVideoButtons").GetComponentInChildren<HelpButton>();

		GameObject go = GameObject.FindWithTag("ControlInfo");
		controls = go.GetComponent<Controls>();
		
		manager = GameObject.FindWithTag("ButtonManager").GetComponent<ButtonManager>();
		
		go = GameObject.FindWithTag("HUD");
		// The HUD is optional. The other tagged objects are required, because GetComponent on a
		// null object throws.
		hud = go ? go.GetComponent<HUD>() : null;
		
		// With a title font of 20, the sizes are 29 for the header, 16 for XP and 14 for feedback.
		headerStyle = new GUIStyle(controls.titleStyle);
		headerStyle.fontSize += 9;
		subscriptStyle = new GUIStyle(controls.titleStyle);
		subscriptStyle.alignment = TextAnchor.UpperCenter;
		
		xpStyle = new GUIStyle(controls.titleStyle);
		xpStyle.fontSize -= 4;
		
		feedbackStyle = new GUIStyle(controls.titleStyle);
		feedbackStyle.fontSize -= 6;
		feedbackStyle.wordWrap = true;
	}

	void Launch(GameObject e)
	{
		EnableButtons();
		help.disabled = true;
		// A new blur component goes on the main camera at each launch; FadeInBlur raises its power
		// over three seconds.
		BlurEffectSubtle be = Camera.main.gameObject.AddComponent<BlurEffectSubtle>();
		be.iterations = 1;
		be.blurSpread = 0.8f;
		StartCoroutine("FadeInBlur", be);
		enabled = true;
		
		if (hud) hud.Hide();
		enemy = e.GetComponent<Character>();
		// Game time stays frozen until Skip sets the scale back to 1.
		Time.timeScale = 0f;

	}

	IEnumerator FadeInBlur(BlurEffectSubtle be)
	{
		Timer t = new Timer(3f, true);
		
		while(t)
		{
			be.power = t.progress;
			yield return null;
		}
	}

	private void EnableButtons()
	{
		manager.SubscribeButton(faceBookButton);
		manager.SubscribeButton(skipButton);
	}

	private void DisableButtons()
	{
		manager.UnsubscribeButton(faceBookButton);
		manager.UnsubscribeButton(skipButton);
	}

	public string faceBookButton;
	public string skipButton;

	private HUD hud;
	private Character enemy;
	private bool won;
	/// <summary>
	/// Counts the Submit and Skip runs in progress; `loading` is true while any are running.
	/// </summary>
	private int _loading;
	private bool loading { get { return _loading > 0; } }
	public Texture2D facebookIcon;
	private ButtonManager manager;

	public void Win(GameObject enemy)
	{
		won = true;
		Launch(enemy);
	}
	public void Lose(GameObject enemy)
	{
		won = false;
		Launch(enemy);
	}

	/// <summary>
	/// Raises _loading and drops the buttons for the whole exchange, and restores both before
	/// acting. A RETRY therefore starts a fresh Submit that raises them again.
	/// </summary>
	IEnumerator Submit()
	{
		_loading ++;
		DisableButtons();

		PostSubmitAction action = PostSubmitAction.DO_NOTHING;

		yield return Facebook.Login();

		if (Facebook.loggedIn)
		{
			// Upload result
			yield return Facebook.Post((int)Scoring.instance.score, LevelSelection.lastLevelId);

			switch(Facebook.postResult)
			{
			// A missing session is treated as an outside logout, and the retry starts over with a
			// new login.
			case Facebook.PostResult.NO_SESSION:
				Facebook.OnExternalLogout();
				action = PostSubmitAction.RETRY;
				break;
			case Facebook.PostResult.SERVER_ERROR:
			case Facebook.PostResult.UNKNOWN_ERROR:
				action = PostSubmitAction.DO_NOTHING;
				// Waits on the panel's result before the buttons come back.
				yield return feedback.Show(translator.Translate("post_error"), translator.Translate("back"), feedbackStyle);
				break;
			case Facebook.PostResult.SUCCESS:
				action = PostSubmitAction.SKIP;
				yield return feedback.Show(translator.Translate("post_success"), translator.Translate("main_menu"), feedbackStyle);
				break;
			}

		}
		
		// Reached on every path, including a failed login, where the action stays DO_NOTHING.
		EnableButtons();
		_loading--;
		
		// Perform action
		switch(action)
		{
		case PostSubmitAction.RETRY:
			StartCoroutine(Submit());
			break;
		case PostSubmitAction.SKIP:
			StartCoroutine(Skip());
			break;
		case PostSubmitAction.DO_NOTHING:
			break;
		}

	}

	IEnumerator Skip()
	{
		_loading ++;
		DisableButtons();

		// Started without waiting for it or checking its result.
		Facebook.Upload((int)Scoring.instance.score, LevelSelection.lastLevelId, EncryptedPrefs.GetData());

		FaderOnGUI.Clear();
		yield return FaderOnGUI.FadeOut(0.3f);
		// Normal time is restored before the scene load. menuToLoad tells LoadingScreen to open
		// level selection next.
		Time.timeScale = 1.0f;
		manager.allowKeyboardSelect = true;
		LoadingScreen.menuToLoad = "_LevelSelection";

		yield return Utils.LoadScene("_LoadingScreen");
	}

	void OnGUI()
	{
		GUI.DrawTexture(Master2D.Rectangle(titleElement), controls.titleBG);

		GUI.Label(Master2D.Rectangle(titleElement, 0, 0), translator.Translate(enemy.levelID), subscriptStyle);
		// The enemy supplies both the level title and the win or loss text.
		GUI.Label(Master2D.Rectangle(titleElement, 0, 1), translator.Translate(won ? enemy.resultWonID : enemy.resultLostID), headerStyle);
	
		GUI.Label(Master2D.Rectangle(resultBG), string.Empty, controls.bgStyle);
	
		Master2D.Image(enemy.imageElement2D);
	
		GUI.Label(Master2D.Rectangle("SCORE_FIELD"), translator.TranslateReplace("score", Scoring.instance.score.ToString()), headerStyle);

		GUI.contentColor = Color.green;
		GUI.Label(Master2D.Rectangle("XP_FIELD"), translator.TranslateReplace("experience", Scoring.instance.xp.ToString()), xpStyle);

		GUI.contentColor = Color.white;
		// Shows saved XP against the cap, for example "350/1000".
		GUI.Label(Master2D.Rectangle("TOTAL_FIELD"), translator.TranslateReplace("total_xp", (PlayerSaveData.totalXp) + "/" + (PlayerSaveData.maxXp) ), xpStyle);

		if (Facebook.useFacebook)
		{
			if (!loading)
			{
				if (MenuButton.RenderButton(manager, faceBookButton, new GUIContent(translator.Translate("result_postscore"), facebookIcon)))
					StartCoroutine(Submit());

				if (MenuButton.RenderButton(manager, skipButton, translator.Translate("result_skip")))
					StartCoroutine(Skip());
			}
			else
			{
				// While loading, the buttons are drawn at 35% of the current opacity, their clicks
				// are ignored, and the colour is restored afterwards.
				Color c = GUI.color;
				Color v = c; v.a *= 0.35f;
				GUI.color = v;
				MenuButton.RenderButton(manager, faceBookButton, new GUIContent(translator.Translate("result_postscore"), facebookIcon));

				MenuButton.RenderButton(manager, skipButton, translator.Translate("result_skip"));
				GUI.color = c;
			}
		}
		else
		{
			if (!loading && MenuButton.RenderButton(manager, skipButton, translator.Translate("main_menu")))
				StartCoroutine(Skip());
		}
	}
	
	/// <summary>
	/// Debug keys: L triggers a loss and K a win against the tagged opponent, and either one ends
	/// the loop. Y adds 800 XP to the save and to the score; pressed twice, the saved value caps at
	/// 1000.
	/// </summary>
	IEnumerator Test()
	{
		while(true)
		{
			if (Input.GetKeyDown(KeyCode.L))
			{
				Lose(GameObject.FindWithTag("Opponent"));
				yield break;
			} 
			else if (Input.GetKeyDown(KeyCode.K))
			{
				Win(GameObject.FindWithTag("Opponent"));
				yield break;
			} 
			else if (Input.GetKeyDown(KeyCode.Y))
			{
				PlayerSaveData.AddXP(800);
				Scoring.instance.AddXP(800);
			}

			yield return null;
		}
	}

}
