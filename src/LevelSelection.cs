/*
 * Runs the level select screen. Start makes sure the shared menu scene with the ButtonManager is
 * loaded and subscribes one button per Level. It then waits for initialization and translations,
 * enables the component and plays a staggered fade-in. OnGUI draws the title, the logo, two
 * sliding lines and each level button, and locks levels whose required opponent has not been
 * beaten. A click records the level's 1-based position in lastLevelId and starts Loading, which
 * fades the GUI out and hands the scene name to the loading screen.
 */
using System.Collections;
using System.Collections.Generic;
using ApplicationUtils;
using UnityEngine;

public class LevelSelection : MonoBehaviour {

	public string clickSound;
	public string mouseOver;
	public List<Level> levels;
	public Texture2D select;
	public Texture2D highlight;
	public Texture2D lockIcon;
	public GUIStyle subtextStyle;

	private GUIStyle titleStyle;
	private ButtonManager manager;
	private Texture2D logo;
	private Translator translator;
	private GUIStyle logoStyle;

	private bool loading;
	private float alpha = 1;
	private float lineOffset = 760;

	private static int _lastLevelId = 0;
	/// <summary>
	/// Static, so it outlives the scene change. LeaderBoard reads it to request scores for the
	/// chosen level.
	/// </summary>
	public static int lastLevelId { get { return _lastLevelId; } }

	private IEnumerator Start()
	{
		// The component is kept disabled so OnGUI does not run before manager, styles and
		// translator exist.
		enabled = false;

		GameObject go = GameObject.FindWithTag("ButtonManager");
		if(go == null)
		{
			while (!Application.CanStreamedLevelBeLoaded("_MenuBackground"))
			{
				yield return null;
			}
			// Objects from an additively loaded scene appear only at the end of the frame, so the
			// search runs again after a one-frame wait.
			Application.LoadLevelAdditive("_MenuBackground");

			yield return null;
			go = GameObject.FindWithTag("ButtonManager");
		}
		manager = go.GetComponent<ButtonManager>();

		titleStyle = new GUIStyle(subtextStyle);
		titleStyle.fontSize = 22;

		translator = Localization.GetTranslator("localization");

		foreach (Level l in levels)
		{
			manager.SubscribeButton(l.buttonElement, mouseOver, clickSound);
		}

		yield return LevelInitialization.WaitUntilReady();
		Music m = GameObject.FindWithTag("Music").GetComponent<Music>();
		m.CrossFadeMusic("glmainmenu", 1f, 1f);

		yield return Localization.WaitForTranslator();
		enabled = true;

		StartCoroutine("FadeInGUI");

		logo = ExternalImages.GetImage("logo");
		logoStyle = new GUIStyle();
		logoStyle.imagePosition = ImagePosition.ImageOnly;
		logoStyle.alignment = TextAnchor.MiddleCenter;
	}

	private IEnumerator BaseFadeIn()
	{
		Timer t = new Timer(0.3f);
		while (t)
		{
			alpha = Mathf.Lerp(0, 1, t.progress);
			yield return null;
		}
		alpha = 1;
	}

	/// <summary>
	/// Eases a level from its serialized alpha and offset to fully visible at zero offset, then
	/// snaps to the exact end values.
	/// </summary>
	private IEnumerator FadeInElement(Level l)
	{
		Timer t = new Timer(0.4f);
		float from = l.alpha;
		float to = 1;
		Vector2 fromOffset = l.offset;
		Vector2 toOffset = Vector2.zero;
		while (t)
		{
			float f = EasingFunction.easeOut.Ease(t.progress);
			l.alpha = Mathf.Lerp(from, to, f);
			l.offset = Vector2.Lerp(fromOffset, toOffset, f);
			yield return null;
		}
		l.alpha = 1;
		l.offset = Vector2.zero;
	}

	/// <summary>
	/// lineOffset falls from 760 to 0. OnGUI shifts the left line left and the right line right by
	/// this amount, so both lines slide into place.
	/// </summary>
	private IEnumerator FadeInLines()
	{
		Timer t = new Timer(0.6f);
		float from = lineOffset;
		float to = 0;
		while (t)
		{
			float ease = EasingFunction.easeIn.Ease(t.progress);
			lineOffset = Mathf.Lerp(from, to, ease);
			yield return null;
		}
		lineOffset = 0;
	}

	/// <summary>
	/// Staggers the reveal in 0.2 s steps: first the base fade, then the first level together with
	/// the lines, then the second level, then the third. At least three entries are needed in
	/// levels.
	/// </summary>
	private IEnumerator FadeInGUI()
	{
		StartCoroutine("BaseFadeIn");

		yield return new WaitForSeconds(0.2f);

		StartCoroutine("FadeInElement", levels[0]);
		StartCoroutine("FadeInLines");

		yield return new WaitForSeconds(0.2f);

		StartCoroutine("FadeInElement", levels[1]);

		yield return new WaitForSeconds(0.2f);

		StartCoroutine("FadeInElement", levels[2]);
	}

	private IEnumerator FadeOutGUI()
	{
		Timer t = new Timer(0.3f);
		while (t)
		{
			alpha = Mathf.Lerp(1, 0, t.progress);
			yield return null;
		}
		enabled = false;
	}

	private IEnumerator Loading(string scene)
	{
		// Set first so that OnGUI ignores further clicks while the fade-out runs.
		loading = true;
		yield return StartCoroutine("FadeOutGUI");
		LoadingScreen.menuToLoad = scene;
		Utils.LoadScene("_LoadingLevelScreen");
	}

	private void OnGUI()
	{
		GUI.color = new Color(1, 1, 1, alpha);
		Master2D.Image("TITLE");
		Master2D.TextWithOutline(Master2D.Rectangle("RELEASE_DATE"), translator.Translate("release_date"), titleStyle, Color.black, new Vector2(2, 1));
		Master2D.TextWithOutline(Master2D.Rectangle("TITLE"), translator.Translate("level_select_title"), titleStyle, Color.black, new Vector2(2, 1));
		GUI.Label(Master2D.Rectangle("LOGO"), logo, logoStyle);
		Rect r = Master2D.Rectangle("LINE_LEFT");
		r.x -= lineOffset;
		GUI.DrawTexture(r, Master2D.Content("LINE_LEFT").image);
		r = Master2D.Rectangle("LINE_RIGHT");
		r.x += lineOffset;
		GUI.DrawTexture(r, Master2D.Content("LINE_RIGHT").image);

		int levelId = 1;
		foreach (Level l in levels)
		{
			// A level is locked only when it names an opponent and the player has no wins against
			// that opponent. An empty requiresOpponentID never locks.
			bool lockCondition = (!string.IsNullOrEmpty(l.requiresOpponentID) && PlayerSaveData.GetWinsAgainst(l.requiresOpponentID) < 1);

			// Locked levels are drawn disabled and take no input.
			GUI.enabled = !lockCondition;

			float enableTextAlpha = 1f;
			// Opacity is the screen alpha times the level's own alpha. For example, 0.5 × 0.4
			// draws at 0.2.
			GUI.color = new Color(enableTextAlpha, enableTextAlpha, enableTextAlpha, alpha * l.alpha);
			bool isSelected = manager.IsSelected(l.buttonElement);

			Rect buttonRect = Master2D.Rectangle(l.buttonElement);
			Rect lockRect = Master2D.Rectangle(l.lockElement);
			Rect subTextRect = Master2D.Rectangle(l.subTextElement);
			// All three rectangles shift by the level's animated offset, so they move together
			// during FadeInElement.
			buttonRect.x += l.offset.x;
			buttonRect.y += l.offset.y;
			lockRect.x += l.offset.x;
			lockRect.y += l.offset.y;
			subTextRect.x += l.offset.x;
			subTextRect.y += l.offset.y;

			GUI.DrawTexture(subTextRect, Master2D.Content(l.subTextElement).image);

			GUI.DrawTexture(buttonRect, isSelected ? highlight : select);
			GUI.DrawTexture(buttonRect, l.icon);

			// levelId counts from 1 in list order, so clicking the second level stores 2.
			if (GUI.enabled && !loading && manager.WasClicked(l.buttonElement))
			{
				_lastLevelId = levelId;
				StartCoroutine("Loading", l.levelToLoad);
			}

			// The subtext is white on the hovered button and gray otherwise. contentColor is then
			// reset so later labels are not tinted.
			GUI.contentColor = isSelected ? Color.white : Color.gray;
			GUI.Label(subTextRect, l.subtext, subtextStyle);
			GUI.contentColor = Color.white;

			if (lockCondition)
				GUI.DrawTexture(lockRect, lockIcon);

			levelId++;
		}
	}
}
