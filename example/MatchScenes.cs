using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Example
{
	/// <summary>
	/// A stage's match: the phase chain under MatchStructure (intro, monologue, countdown, the
	/// fighters' CombatPhase, round result), the HUD and its icons, the pause controls, the result
	/// screen with its feedback panel, scoring and the text generator.
	/// </summary>
	public static partial class Scenes
	{
		/// <summary>The countdown's texts, one beat apart; slot 0 is replaced by the round's heading.</summary>
		static readonly string[] matchStartupTexts = { "prepareforbattle", "3", "2", "1", "fight" };

		static void Match(GameObject stage, int index)
		{
			GameObject match = Child(stage, "Match Structure");
			match.tag = "MatchStructure";

			// The chain starts at the intro, the one phase running from the scene's start.
			IntroPhase intro = Child(match, "Intro").AddComponent<IntroPhase>();
			intro._running = true;

			IntroTextPhase monologue = Child(match, "Monologue").AddComponent<IntroTextPhase>();
			monologue.guiStyle = new GUIStyle { fontSize = 18, wordWrap = true };
			monologue.guiStyle.normal.textColor = Color.white;
			monologue.boxGuiStyle = new GUIStyle();
			monologue.boxGuiStyle.normal.background = Blank("dialogue_frame", 64, 64);

			GameObject countdownObject = Child(match, "Countdown");
			countdownObject.tag = "CountdownPhase";
			CountdownPhase countdown = countdownObject.AddComponent<CountdownPhase>();
			countdown.startupTextIDs = (string[])matchStartupTexts.Clone();
			countdown.timeBetweenBeeps = 1f;
			countdown.cutBackEasingType = EasingType.easeInOut;

			RoundResultPhase roundResult = Child(match, "Round Result").AddComponent<RoundResultPhase>();
			roundResult.restartPhaseOnFinish = countdown;

			intro.unlocks.Add(monologue);
			monologue.unlocks.Add(countdown);

			// CombatPhase is the fighters' object; it joins the chain here, under MatchStructure so a
			// round's reset respawns the fighters.
			GameObject combatObject = GameObject.FindWithTag("CombatPhase");
			if (combatObject != null)
			{
				CombatPhase combat = combatObject.GetComponent<CombatPhase>();
				combatObject.transform.parent = match.transform;
				countdown.unlocks.Add(combat);
				combat.unlocks.Add(roundResult);
			}

			Child(stage, "Scoring").AddComponent<Scoring>();

			if (GameObject.FindWithTag("TextGenerator") == null)
				MatchTextGenerator(Child(stage, "TextGenerator"));

			MatchHUD(Child(stage, "HUD"));
			MatchControls(Child(stage, "Controls"));
			MatchResultScreen(Child(stage, "Result Screen"));
		}

		/// <summary>The off-screen text renderer that turns translated texts into textures.</summary>
		static void MatchTextGenerator(GameObject go)
		{
			go.tag = "TextGenerator";
			TextGenerator tg = go.AddComponent<TextGenerator>();
			tg.textRenderLayer = 1 << LayerMask.NameToLayer("TextRender");
			tg.offsets = new[] { new Vector2(2f, -2f) };
		}

		/// <summary>The HUD and its icons, each on its own layout element.</summary>
		static void MatchHUD(GameObject go)
		{
			go.tag = "HUD";
			HUD hud = go.AddComponent<HUD>();
			Layer layer = Layer.Create("HUD", 1);
			layer.transform.parent = go.transform;
			Hashtable layout = (Hashtable)JSON.JsonDecode(Game.Text("gui_layout.txt").text);

			hud.playerName = HudIcon(go, layer, layout, "HUD_PLAYER_NAME", null);
			hud.enemyName = HudIcon(go, layer, layout, "HUD_ENEMY_NAME", null);
			hud.playerHealthBar = HudIcon(go, layer, layout, "HUD_PLAYER_HEALTH", HudBar("hud_health_bar"));
			hud.enemyHealthBar = HudIcon(go, layer, layout, "HUD_ENEMY_HEALTH", HudBar("hud_health_bar_enemy"));
			hud.energyBar = HudIcon(go, layer, layout, "HUD_ENERGY", HudBar("hud_energy_bar"));
			hud.constructIcon = HudIcon(go, layer, layout, "HUD_CONSTRUCT_ICON", null);
			hud.countdown = HudIcon(go, layer, layout, "HUD_COUNTDOWN", null);
			hud.playerPortrait = HudIcon(go, layer, layout, "HUD_PLAYER_PORTRAIT", null);
			hud.enemyPortrait = HudIcon(go, layer, layout, "HUD_ENEMY_PORTRAIT", null);
			hud.scoreText = HudIcon(go, layer, layout, "HUD_SCORE_TEXT", null);
			hud.countdown.stretching = GUIVisual.ContentStretch.fitWidthCenterAligned;
			hud.playerName.stretching = GUIVisual.ContentStretch.fitWidthLeftAligned;
			hud.enemyName.stretching = GUIVisual.ContentStretch.fitWidthRightAligned;
			hud.scoreText.stretching = GUIVisual.ContentStretch.fitWidthLeftAligned;

			// The digits share one 4x4 sheet: frames 0-9 are the numerals, frame 15 is blank.
			Texture2D digits = Blank("hud_digits", 256, 256);
			for (int i = 0; i < 6; i++)
			{
				GUIVisual digit = HudIcon(go, layer, layout, "HUD_DIGIT_" + i, digits);
				digit.horizontalCount = 4;
				digit.verticalCount = 4;
				digit.startFrame = 15;
				hud.digits.Add(digit);
			}
		}

		/// <summary>
		/// A HUD icon: a GUIVisual over an Element that holds the layout file's entry of that name.
		/// </summary>
		static GUIVisual HudIcon(GameObject hud, Layer layer, Hashtable layout, string name, Texture2D texture)
		{
			GameObject go = Child(hud, name);
			Element element = go.AddComponent<Element>();
			foreach (object entry in (ArrayList)JSONReader.SearchValueForKey(layout, "elements"))
				if ((string)JSONReader.SearchValueForKey(entry, "name") == name)
					GUIFileFormat.LoadIntoElement(entry, element);
			element.layer = layer;
			GUIVisual visual = go.AddComponent<GUIVisual>();
			visual.element = element;
			visual._texture = texture;
			return visual;
		}

		/// <summary>A bar texture whose material cuts it off at _AlphaCut, full at the start.</summary>
		static Texture2D HudBar(string name)
		{
			Texture2D bar = Blank(name, 256, 16);
			GUIVisual.GetMaterial(GUIVisual.BlendType.normal, GUIVisual.Sorting.overlay, bar).SetFloat("_AlphaCut", 1f);
			return bar;
		}

		/// <summary>The pause overlay: title, backdrop, Resume and Main menu, the controls grid.</summary>
		static void MatchControls(GameObject go)
		{
			go.tag = "ControlInfo";
			Controls controls = go.AddComponent<Controls>();
			controls.showFromStart = false;
			controls.useBG = true;
			controls.titleBG = Blank("pause_title_bg", 64, 64);
			controls.titleStyle = new GUIStyle { fontSize = 24, alignment = TextAnchor.MiddleCenter };
			controls.titleStyle.normal.textColor = Color.white;
			controls.bgStyle = new GUIStyle();
			controls.bgStyle.normal.background = Blank("pause_bg", 64, 64);
			controls.textStyle = new GUIStyle { fontSize = 14, alignment = TextAnchor.UpperCenter, wordWrap = true };
			controls.textStyle.normal.textColor = Color.white;
			string[] ids = { "controls_move", "controls_jump", "controls_block", "controls_sidestep", "controls_construct", "controls_pause" };
			for (int i = 0; i < ids.Length; i++)
				controls.controls.Add(new Controls.Control { textID = ids[i], icon = Blank("icon_" + ids[i], 64, 64), column = i });
		}

		/// <summary>The result screen, with the panel that shows a post's outcome.</summary>
		static void MatchResultScreen(GameObject go)
		{
			go.tag = "ResultScreen";
			ResultScreen result = go.AddComponent<ResultScreen>();
			result.titleElement = "RESULT_TITLE";
			result.faceBookButton = "RESULT_FACEBOOK_BUTTON";
			result.skipButton = "RESULT_SKIP_BUTTON";
			result.facebookIcon = Blank("facebook_icon", 64, 64);

			FeedbackPanel feedback = go.AddComponent<FeedbackPanel>();
			feedback.element2D_background = "FEEDBACK_BG";
			feedback.element2D_text = "FEEDBACK_TEXT";
			feedback.element2D_button = "FEEDBACK_BUTTON";
			feedback.bgStyle = new GUIStyle();
			feedback.bgStyle.normal.background = Blank("feedback_bg", 64, 64);
			feedback.defaultTextStyle = new GUIStyle { fontSize = 16, wordWrap = true };
			// Hidden until a post shows its outcome.
			feedback.enabled = false;
		}
	}
}
