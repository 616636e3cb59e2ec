/*
 * Drives the fight HUD. Once localization, level setup and both fighters are ready, it builds the
 * name, score and portrait textures. Each frame it then updates the countdown text, score digits,
 * construct energy and both health bars. Each icon's base alpha is kept in allIcons and multiplied
 * by a shared hudAlpha, which Hide and Show fade through a nesting count.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class HUD : MonoBehaviour
{
	public HUDIcon playerName;
	public HUDIcon enemyName;
	public HUDIcon playerHealthBar;
	public HUDIcon enemyHealthBar;
	public HUDIcon energyBar;
	public HUDIcon constructIcon;
	public HUDIcon countdown;
	public HUDIcon playerPortrait;
	public HUDIcon enemyPortrait;
	public HUDIcon scoreText;

	public List<HUDIcon> digits;

	private Dictionary<HUDIcon, float> allIcons = new Dictionary<HUDIcon, float>();

	private Material playerHealthBarMaterial;
	private Material enemyHealthBarMaterial;
	private Material energyBarMaterial;

	private CharacterCombatController ccc;
	private CharacterStats playerStats;
	private CharacterStats enemyStats;
	private CountdownPhase countdownPhase;
	private CombatPhase combat;

	public float fadeDuration = 1f;

	// hide icons?
	private int hide = 1;

	private Texture2D[] counts;

	private GameObject player;
	private GameObject enemy;

	private Character playerChar;
	private Character enemyChar;

	private float hudAlpha;

	IEnumerator Start ()
	{
		Translator t = Localization.GetTranslator("localization");
		// Disabled before the first yield, so Update does not run until the phases and fighters
		// have been found.
		enabled = false;

		yield return Localization.WaitForTranslator();
		yield return LevelInitialization.WaitUntilReady();

		countdownPhase = GameObject.FindWithTag("CountdownPhase").GetComponent<CountdownPhase>();
		combat = GameObject.FindWithTag("CombatPhase").GetComponent<CombatPhase>();


		yield return combat.WaitForFighters();
		GetFighterInfo();

		enabled = true;

		foreach (var i in GetComponentsInChildren<HUDIcon>())
		{
			// Stores each icon's base alpha. Update writes base times hudAlpha to the icon, so the
			// countdown and construct entries can change without undoing the shared fade.
			allIcons.Add(i, i.startAlpha);
		}

		GameObject go = GameObject.FindWithTag("TextGenerator");
		TextGenerator tg = go.GetComponent<TextGenerator>();

		playerName.texture = tg.GetText(t.Translate(playerChar.nameID), 20, new Vector2(2, -2));
		enemyName.texture = tg.GetText(t.Translate(enemyChar.nameID), 20, new Vector2(2, -2));
		scoreText.texture = tg.GetText(t.TranslateReplace("score", string.Empty), 20, new Vector2(2, -2));

		playerPortrait.texture = playerChar.portrait;
		enemyPortrait.texture = enemyChar.portrait;

		if (energyBar)
		{
			energyBarMaterial = energyBar.GetComponent<MeshRenderer>().material;
		}

		if (playerHealthBar)
		{
			playerHealthBarMaterial = playerHealthBar.GetComponent<MeshRenderer>().material;
		}

		if (enemyHealthBar)
		{
			enemyHealthBarMaterial = enemyHealthBar.GetComponent<MeshRenderer>().material;
		}
	}

	void GetFighterInfo()
	{
		player = combat.player;
		playerChar = combat.player.GetComponent<Character>();

		enemy = combat.enemy;
		enemyChar = combat.enemy.GetComponent<Character>();

		ccc = playerChar.GetComponent<CharacterCombatController>();
		playerStats = playerChar.GetComponent<CharacterStats>();
		enemyStats = enemyChar.GetComponent<CharacterStats>();
	}

	/// <summary>
	/// The nesting count starts at 1, so the HUD begins hidden with hudAlpha at 0. Only the step
	/// from 0 to 1 fades out, and only the step from 1 to 0 fades in; every other call returns
	/// null. From shown, Hide, Hide, Show leaves the count at 1 and the HUD hidden.
	/// </summary>
	public Coroutine Hide()
	{
		hide++;

		if (hide == 1)
		{
			StopCoroutine("FadeHUD");
			return StartCoroutine("FadeHUD", 0f);
		}

		return null;
	}

	public Coroutine Show()
	{
		// A shown HUD stays at zero, so each round's countdown does not build up extra shows.
		if (hide == 0) return null;
		hide--;

		if (hide == 0)
		{
			StopCoroutine("FadeHUD");
			return StartCoroutine("FadeHUD", 1f);
		}

		return null;
	}

	IEnumerator FadeHUD(float to)
	{
		// The fade starts from the current hudAlpha, so a fade stopped halfway is continued from
		// that value.
		Timer t = new Timer(fadeDuration, true);
		float from = hudAlpha;

		while (t)
		{
			hudAlpha = Mathf.Lerp(from, to, t.progress);
			yield return null;
		}

		hudAlpha = to;
	}

	Texture2D oldText;
	Texture2D newText;
	Texture2D curText;
	float screenTextAlpha;
	float screenTextScale;

	bool fadingText = false;
	public struct FadeSettings
	{
		public float startAlpha;
		public float targetAlpha;
		public float startScale;
		public float targetScale;
		public float duration;

		public FadeSettings(float startAlpha, float targetAlpha, float startScale, float targetScale, float duration)
		{
			this.startAlpha = startAlpha;
			this.targetAlpha = targetAlpha;
			this.startScale = startScale;
			this.targetScale = targetScale;
			this.duration = duration;
		}
	}

	/// <summary>
	/// Called every frame with the wanted text, and only a change starts a fade. A change to null
	/// fades the previous text out at scale 1. Any other change pops the new text in, from scale
	/// 1.5 to 1 over half a second.
	/// </summary>
	void DrawCountdown(Texture2D text)
	{
		newText = text;
		
		if (newText != oldText)
		{
			if (newText == null && oldText != null)
			{
								
				curText = oldText;

				FadeText(1f, 0f, 1f, 1f, 0.5f);
			}
			else
			{
				curText = newText;

				FadeText(0f, 1f, 1.5f, 1f, 0.5f);
			}
		}
		
		oldText = newText;

		allIcons[countdown] = screenTextAlpha;
		countdown.texture = curText;
		countdown.scale = screenTextScale;
	}

	void FadeText(float startAlpha, float targetAlpha, float startScale, float targetScale, float duration)
	{
		FadeSettings fs = new FadeSettings(startAlpha, targetAlpha, startScale, targetScale, duration);

		// A running fade is stopped first, since both would write the same alpha and scale fields.
		if (fadingText)
		{
			StopCoroutine("FadeTextImpl");
		}

		StartCoroutine("FadeTextImpl", fs);
	}

	IEnumerator FadeTextImpl(FadeSettings fs)
	{
		fadingText = true;

		screenTextAlpha = fs.startAlpha;

		float srcA = fs.startAlpha;
		float trgA = fs.targetAlpha;
		float srcS = fs.startScale;
		float trgS = fs.targetScale;

		Timer timer = new Timer(fs.duration);


		while (timer)
		{
			screenTextAlpha = Mathf.Lerp(srcA, trgA, EasingFunction.easeOut.Ease(timer.progress));
			screenTextScale = Mathf.Lerp(srcS, trgS, EasingFunction.easeOut.Ease(timer.progress));

			yield return null;
		}
		
		screenTextAlpha = trgA;
		screenTextScale = trgS;

		fadingText = false;
	}

	void Update ()
	{
		if (countdownPhase.running || combat.running)
		{
			if (!combat.roundFinished)
			{
				DrawCountdown(countdownPhase.currentText);
			}
			else
			{
				DrawCountdown(combat.finishedText);
			}
		}
		else
		{
			// Clearing the remembered text makes the next phase's first text count as a change, so
			// it fades in.
			oldText = null;
			newText = null;
			curText = null;
		}

		// Fighter references are fetched again whenever either fighter object is null or
		// destroyed.
		if (player == null || enemy == null)
		{
			GetFighterInfo();
		}

		HUDIcon.WriteDigits(digits, (int) Scoring.instance.score);

		// set energy bar
		if (ccc)
		{
			if (ccc.activeConstructSlot == null)
			{
				if (constructIcon && energyBar)
				{
					allIcons[constructIcon] = 0;
					allIcons[energyBar] = 0;
				}
			}
			else
			{
				if (constructIcon && energyBar)
				{
					allIcons[constructIcon] = 1;
					allIcons[energyBar] = 1;
				}
				
				if (energyBarMaterial && energyBarMaterial.HasProperty("_AlphaCut"))
				{
					// The energy fraction drives the bar's _AlphaCut property, set only when the
					// material has it.
					energyBarMaterial.SetFloat("_AlphaCut", ccc.activeConstructSlot.energyFrac);
				}
				
				if (constructIcon && constructIcon.texture != ccc.activeConstructSlot.icon)
				{
					constructIcon.texture = ccc.activeConstructSlot.icon;
				}

				// Out of energy, the construct icon blinks with a 0.25 second period: hidden while
				// Time.time modulo 0.25 exceeds 0.125. At time 10.2 the remainder is 0.2, so the
				// icon is hidden.
				if (ccc.activeConstructSlot != null && !ccc.activeConstructSlot.hasEnergy)
				{
					float speed = 0.25f;
					
					if ((Time.time % speed) > (speed * 0.5f))
					{
						constructIcon.texture = null;
					}
					else
					{
						constructIcon.texture = ccc.activeConstructSlot.icon;
					}
				}
			}

			
		}
		
		// set player health bar
		if (playerStats && playerHealthBarMaterial && playerHealthBarMaterial.HasProperty("_AlphaCut"))
		{
			playerHealthBarMaterial.SetFloat("_AlphaCut", playerStats.healthFrac);
		}
		
		// set enemy health bar
		if (enemyStats && enemyHealthBarMaterial && enemyHealthBarMaterial.HasProperty("_AlphaCut"))
		{
			enemyHealthBarMaterial.SetFloat("_AlphaCut", enemyStats.healthFrac);
		}

		// Applied last, so every base alpha set this frame is scaled by the current HUD fade.
		foreach (var c in allIcons)
		{
			c.Key.alpha = c.Value * hudAlpha;
		}

	}
}
