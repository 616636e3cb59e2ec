/*
 * Draws the pause overlay with IMGUI: an optional title, background, resume and main-menu buttons,
 * and a grid of control icons with translated labels. The component's enabled flag is the paused
 * state, so OnGUI draws only while paused. SetPause ties that flag to Time.timeScale, HUD
 * visibility and button subscriptions. Start keeps the component disabled until level setup and
 * the translator are ready. Fade changes a single alpha that OnGUI applies to everything it draws.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Controls : MonoBehaviour
{
	public string element2D = "CONTROLS";
	public string titleElement = "PAUSE_HEADER";

	public string resumeElement = "PAUSE_RESUME_BUTTON";

	public string mainMenuElement = "PAUSE_MAIN_MENU_BUTTON";

	public string titleID = "paused";
	
	public string resumeID = "resume";

    public string mainMenuID = "main_menu";

	public string mouseOver = "mouseover";

	public string clickSound = "mouseclick";
	
	[System.Serializable]
	public class Control
	{
		public string textID;
		public Texture2D icon;
		public int column;
	}
	
	public List<Control> controls;
	
	public GUIStyle textStyle;
	public GUIStyle bgStyle;
	
	public GUIStyle titleStyle;
	
	public Texture2D titleBG;
	
	public bool showFromStart = true;
	float alpha = 1;
	public float fadeInTime = 1.5f;
	
	GUIStyle imageStyle;
	
	public bool useBG;
	
	Translator translator;
	ButtonManager manager;
	
	bool loading;
	
	MonochromeEffect monochrome;
	
	HUD hud;
	HelpButton help;

	public bool paused
	{
		get
		{
			return enabled;
		}
	}

	IEnumerator Start()
	{
		// The component is disabled first so OnGUI does not run before the translator and manager
		// exist.
		enabled = false;
		translator = Localization.GetTranslator("localization");
		yield return LevelInitialization.WaitUntilReady();
		manager = GameObject.FindWithTag("ButtonManager").GetComponent<ButtonManager>();
		yield return Localization.WaitForTranslator();
		
		enabled = showFromStart; 
		if(showFromStart)
			FadeIn(fadeInTime);
		
		imageStyle = new GUIStyle();
		imageStyle.imagePosition = ImagePosition.ImageAbove;
		imageStyle.alignment = TextAnchor.MiddleCenter;
		
		GameObject cam = GameObject.FindWithTag("CameraSystem");
		if(cam)
		{
			monochrome = cam.GetComponentInChildren<MonochromeEffect>();
		}
		
		
		GameObject go = GameObject.FindWithTag("HUD");
		hud = go ? go.GetComponent<HUD>() : null;
		
		if(useBG)
		{
			help = GameObject.FindWithTag("AudioVideoButtons").GetComponentInChildren<HelpButton>();
			help.disabled = false;
		}
	}
	
	void OnDestroy()
	{
		// The help button is only found when useBG is set, so it is disabled again only if Start
		// enabled it.
		if(help)
		{
			help.disabled = true;
		}
	}
	
	public void FadeIn(float duration)
	{
		StopCoroutine("Fade");
		// The coroutine is started by name so StopCoroutine("Fade") can cancel a running fade; the
		// Vector3 packs from, to and duration into the single argument this form allows.
		StartCoroutine("Fade", new Vector3(0,1,duration));
	}
	
	public void FadeOut(float duration)
	{
		StopCoroutine("Fade");
		StartCoroutine("Fade", new Vector3(1,0,duration));
	}
	
	IEnumerator Fade(Vector3 fromToDuration)
	{
		float src = fromToDuration.x;
		float trg = fromToDuration.y;
		float duration = fromToDuration.z;
		
		alpha = src;
		Timer t = new Timer(duration);
		while(t)
		{
			alpha = Mathf.Lerp(src, trg, t.progress);
			yield return null;
		}
		alpha = trg;
	}
	
	IEnumerator Loading()
	{
		// The flag hides both buttons so a second click cannot start loading again.
		loading = true;
		yield return Fader.FadeOut(0.3f);
		// Unpausing also sets timeScale back to 1 before the scene changes.
		SetPause(false);
		manager.allowKeyboardSelect = true;
		LoadingScreen.menuToLoad = "_MainMenu";
		Utils.LoadScene("_LoadingScreen");
	}

	public void SetPause(bool to)
	{
		SetPause(to, false);
	}

	public void SetPause(bool to, bool dimScreen)
	{
		if(monochrome != null && dimScreen)
		{
			if(to)
			{	
				monochrome.SwitchOn();
			}
			else
			{
				monochrome.SwitchOff();
			}
		}

		if(hud)
		{
			// This branches on the state before the call: leaving the unpaused state subscribes
			// the buttons and hides the HUD, and leaving the paused state unsubscribes them and
			// shows the HUD.
			if(!enabled)
			{
				manager.SubscribeButton(resumeElement, mouseOver, clickSound);
				manager.SubscribeButton(mainMenuElement, mouseOver, clickSound);
				hud.Hide();
			}	
			else
			{
				manager.UnsubscribeButton(resumeElement);
				manager.UnsubscribeButton(mainMenuElement);
				hud.Show();
			}
		}
		
		// A timeScale of 0 freezes time-scaled updates while paused.
		Time.timeScale = to ? 0 : 1;
		enabled = to;
	}

	public void TogglePause()
	{
		TogglePause(false);
	}

	public void TogglePause(bool dimScreen)
	{
		bool to = !enabled;
		
		if(monochrome != null && dimScreen)
		{
			if(to)
			{	
				monochrome.SwitchOn();
			}
			else
			{
				monochrome.SwitchOff();
			}
		}
	
		SetPause(to, dimScreen);
	}
	
	void OnGUI()
	{
		// The alpha applies to every GUI call below, including the control icons and labels.
		GUI.color = new Color(1, 1, 1, alpha);
		if(useBG)
		{
			GUI.DrawTexture(
				Master2D.Rectangle(titleElement), 
				titleBG);
			GUI.Label(
				Master2D.Rectangle(titleElement), 
				translator.Translate(titleID), 
				titleStyle);
			
			GUI.Label(
				Master2D.Rectangle(element2D), 
				string.Empty, 
				bgStyle);
			 
			if(!loading &&
				MenuButton.RenderButton(
					manager,
					mainMenuElement, 
					translator.Translate(mainMenuID)
			))
			{
				StartCoroutine("Loading");
			}
			
			if(!loading &&
				MenuButton.RenderButton(
				  manager,
			      resumeElement, 
				  translator.Translate(resumeID)
			))
			{
				SetPause(false, true);
			}
		}
				
		foreach(Control c in controls)
		{
			// Each control takes a column; row 0 holds its icon and row 1 its translated text.
			GUI.Label(
				Master2D.Rectangle(element2D, c.column, 0),
				c.icon,
				imageStyle);	
				
			GUI.Label(
				Master2D.Rectangle(element2D, c.column, 1),
				translator.Translate(c.textID),
				textStyle);
		}
	}
}
