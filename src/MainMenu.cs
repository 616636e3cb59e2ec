/*
 * Runs the main menu. Start loads the shared menu scene if no ButtonManager is found and
 * subscribes the play button. It then waits for initialization and translations, enables the
 * component, fades the GUI in, and checks Facebook login status when the player is not logged in.
 * OnGUI draws the artwork, the caption, the logo and the play button through MenuButton. Pressing
 * play starts Loading, which fades the GUI out and points the loading screen at the level
 * selection scene.
 */
using System.Collections;
using ApplicationUtils;
using UnityEngine;

public class MainMenu : MonoBehaviour {

	public string clickSound;
	public string mouseOver;
	public GUIStyle subtextStyle;

	private ButtonManager manager;
	private Texture2D logo;
	private Translator translator;
	private GUIStyle logoStyle;

	private bool loading;
	public ParticleFader particleFader;
	private float alpha = 1;

	private IEnumerator Start()
	{
		// OnGUI stays off until Start has set up manager, translator and logo.
		enabled = false;

		FaderOnGUI.Maxxed();

		GameObject go = GameObject.FindWithTag("ButtonManager");
		if(go == null)
		{
			while (!Application.CanStreamedLevelBeLoaded("_MenuBackground"))
			{
				yield return null;
			}
			Application.LoadLevelAdditive("_MenuBackground");

			yield return null;
			go = GameObject.FindWithTag("ButtonManager");
		}
		manager = go.GetComponent<ButtonManager>();
		manager.SubscribeButton("PLAY_BUTTON", mouseOver, clickSound);

		translator = Localization.GetTranslator("localization");

		yield return LevelInitialization.WaitUntilReady();
		Music m = GameObject.FindWithTag("Music").GetComponent<Music>();
		m.CrossFadeMusic("glmainmenu", 1f, 1f);

		yield return Localization.WaitForTranslator();
		enabled = true;

		logo = ExternalImages.GetImage("logo");
		logoStyle = new GUIStyle();
		logoStyle.imagePosition = ImagePosition.ImageOnly;
		logoStyle.alignment = TextAnchor.MiddleCenter;

		// logo and logoStyle are assigned before the fade starts, but after enabling; they are set
		// within the same Start step, so OnGUI does not draw in between.
		StartCoroutine("FadeInGUI");

		if(!Facebook.loggedIn)
		{
			Facebook.CheckStatus();
		}
	}

	private IEnumerator FadeOutGUI()
	{
		if(particleFader)
		{
			// The particle fade is optional and runs alongside the GUI fade, using the same 0.3
			// value.
			particleFader.FadeTo(0, 0.3f);
		}

		Timer t = new Timer(0.3f);
		while (t)
		{
			alpha = Mathf.Lerp(1, 0, t.progress);
			yield return null;
		}
		enabled = false;
	}

	private IEnumerator FadeInGUI()
	{
		if(particleFader)
		{
			particleFader.FadeTo(1, 1);
		}

		FaderOnGUI.FadeIn(0.5f);

		Timer t = new Timer(1f);
		while (t)
		{
			alpha = Mathf.Lerp(0, 1, t.progress);
			yield return null;
		}
	}

	/// <summary>
	/// The loading flag blocks further presses, and the scene change waits until FadeOutGUI has
	/// finished.
	/// </summary>
	private IEnumerator Loading()
	{
		loading = true;
		yield return StartCoroutine("FadeOutGUI");
		LoadingScreen.menuToLoad = "_LevelSelection";
		Utils.LoadScene("_LoadingScreen");
	}

	private void OnGUI()
	{
		GUI.color = new Color(1, 1, 1, alpha);
		Master2D.Image("HAL_JORDAN");
		Master2D.TextWithOutline(Master2D.Rectangle("SUB_TEXT"), translator.Translate("mainmenu_text"), subtextStyle, Color.black, new Vector2(2, 1));
		GUI.Label(Master2D.Rectangle("LOGO"), logo, logoStyle);

		if (!loading && MenuButton.RenderButton(manager, "PLAY_BUTTON", translator.Translate("play")))
		{
			StartCoroutine("Loading");
		}
	}
}
