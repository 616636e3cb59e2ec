using System;
using System.Collections.Generic;
using UnityEngine;

namespace Example
{
	/// <summary>The menu scenes, the sounds and music ids, as their scenes would hold them.</summary>
	public static partial class Scenes
	{
		/// <summary>Sound effect ids that src plays: literals, field defaults and the ids the stages' prefabs set.</summary>
		static readonly string[] sfxIds =
		{
			"mouseover", "mouseclick", "scoreadd", "char_fallover", "GUI_construct_unavailable",
			"construct_shield_activate_2", "construct_shield_impact_1", "construct_chainsaw", "construct_chainsaw_attack",
			"construct_gatling_fire", "construct_gatling_spin", "construct_aliengun_shoot",
			"hammond_summon", "hammond_throw", "hammond_debrisfromroof_1", "hammond_debrisfromroof_2",
			"hammondobjectimpact0", "hammondobjectimpact1", "hammondobjectimpact2", "hammondobjectimpact3",
			"hammondobjectimpact4", "hammondobjectimpact5", "hectorbeserktophase2", "flightswoosh", "flightwind",
			"footstep_1", "footstep_2", "footstep_3", "arena_edge",
		};

		/// <summary>Per fighter sound ids (CharacterSounds lists and intro voices), for the player and each opponent.</summary>
		static readonly string[] fighterSoundIds =
		{
			"_hurt_1", "_hurt_2", "_fallover", "_attack_1", "_attack_2", "_jump", "_smirk",
		};

		/// <summary>Music ids that src crossfades to.</summary>
		static readonly string[] musicIds = { "glmainmenu", "music_match_inprogress", "music_match_hammond" };

		/// <summary>The opponentIds in stage order: the stage select's lock ids (Character.nameID) and image names.</summary>
		static readonly string[] opponentIds = { "kilowog", "sinestro", "hammond" };

		/// <summary>
		/// The ManagedAudio registry on the kept _Init object: every sound id src plays, each with its
		/// own clip whose name puts it on the "sfx" or "music" channel. Also the kept GUIPlayer whose
		/// blank texture Master2D draws for layout elements without an image of their own.
		/// </summary>
		static void Sounds(GameObject audio)
		{
			ManagedAudio managed = audio.AddComponent<ManagedAudio>();
			foreach (string id in sfxIds)
				managed.audioElements.Add(new AudioElement { name = id, clip = new AudioClip("sfx_" + id, 0.5f) });
			foreach (string who in new[] { "player", "kilowog", "sinestro", "hammond" })
			{
				List<string> ids = new List<string>();
				foreach (string sound in fighterSoundIds)
					ids.Add(who + sound);
				foreach (string voice in new[] { "_introtext", "_introtext_revisit", "_introtext_revisit_alt" })
					ids.Add("voice_" + who + voice);
				foreach (string id in ids)
					managed.audioElements.Add(new AudioElement { name = id, clip = new AudioClip("sfx_" + id, 0.5f) });
			}
			foreach (string id in musicIds)
				managed.audioElements.Add(new AudioElement { name = id, clip = new AudioClip(id.StartsWith("music") ? id : "music_" + id, 90f) });

			if (audio.transform.parent != null)
				Kept2D(audio.transform.parent.gameObject);
		}

		/// <summary>
		/// The GUI singletons kept on _Init: the GUIPlayer whose blank image Master2D draws for layout
		/// elements without a texture, and the one MenuButton whose look every RenderButton uses (a
		/// copy in a scene that comes and goes would clear it when destroyed).
		/// </summary>
		static void Kept2D(GameObject init)
		{
			Child(init, "GUIPlayer").AddComponent<GUIPlayer>().imageNotFoundTexture = Blank("blank");
			MenuButton look = Child(init, "MenuButton").AddComponent<MenuButton>();
			look.normal = Blank("button_normal");
			look.hover = Blank("button_hover");
			look.click = Blank("button_click");
			look.textStyle = TextStyle(18);
		}

		/// <summary>Build index 2: the title menu; loads _MenuBackground when no ButtonManager is there.</summary>
		static void MainMenu()
		{
			GameObject root = new GameObject("MainMenu");
			root.AddComponent<CheckForInit>();
			MainMenu menu = root.AddComponent<MainMenu>();
			menu.clickSound = "mouseclick";
			menu.mouseOver = "mouseover";
			menu.subtextStyle = TextStyle(16);
			menu.particleFader = Child(root, "Menu Particles").AddComponent<ParticleFader>();
		}

		/// <summary>
		/// Build index 3, loaded additively: the kept menu background with the button manager and the
		/// menu button look (a later copy destroys itself) and the option buttons.
		/// </summary>
		static void MenuBackground()
		{
			GameObject root = new GameObject("MenuBackground");
			root.tag = "MenuBackground";
			root.AddComponent<MenuBackground>().background = Backdrop(root, "Menu Background", "menu_background", -2);
			root.AddComponent<ToggleMusic>();

			GameObject cam = Child(root, "Menu Camera");
			cam.AddComponent<Camera>();
			cam.AddComponent<AudioListener>();

			GameObject buttons = Child(root, "ButtonManager");
			buttons.tag = "ButtonManager";
			buttons.AddComponent<ButtonManager>().allowKeyboardSelect = true;

			GameObject options = new GameObject("AudioVideoButtons");
			options.tag = "AudioVideoButtons";
			AudioButton audio = Child(options, "AudioButton").AddComponent<AudioButton>();
			audio.element2D = "AUDIO_BUTTON";
			audio.onIcon = Blank("audio_on");
			audio.onHover = Blank("audio_on_hover");
			audio.offIcon = Blank("audio_off");
			audio.offHover = Blank("audio_off_hover");
			FullscreenButton full = Child(options, "FullscreenButton").AddComponent<FullscreenButton>();
			full.element2D = "FULLSCREEN_BUTTON";
			full.onIcon = Blank("fullscreen_on");
			full.onHover = Blank("fullscreen_on_hover");
			full.offIcon = Blank("fullscreen_off");
			full.offHover = Blank("fullscreen_off_hover");
			HelpButton help = Child(options, "HelpButton").AddComponent<HelpButton>();
			help.element2D = "HELP_BUTTON";
			help.icon = Blank("help");
			help.mouseOverIcon = Blank("help_hover");
			// The pause overlay enables it while it is there.
			help.disabled = true;
			LogoutButtonOn(options);
		}

		/// <summary>Build index 4: streams the menu set, then loads _MenuBackground and the menu named (the stage select).</summary>
		static void LoadingScreen()
		{
			GameObject root = LoadingRoot("LoadingScreen");
			LoadingScreen screen = root.GetComponent<LoadingScreen>();
			screen.waitBeforeFade = 0.5f;
			// Buttons for the way from a match, whose own go with it; gone before the menus' come.
			GameObject buttons = Child(root, "ButtonManager");
			buttons.tag = "ButtonManager";
			buttons.AddComponent<ButtonManager>();
			screen.destroyBeforeLoad = new[] { buttons };
			LeaderBoardOn(root);
		}

		/// <summary>Build index 5: the three stages; the second and third open after a win against the opponent before.</summary>
		static void LevelSelection()
		{
			GameObject root = new GameObject("LevelSelection");
			root.AddComponent<CheckForInit>();
			LevelSelection select = root.AddComponent<LevelSelection>();
			select.clickSound = "mouseclick";
			select.mouseOver = "mouseover";
			select.select = Blank("level_frame");
			select.highlight = Blank("level_frame_highlight");
			select.lockIcon = Blank("lock");
			select.subtextStyle = TextStyle(14);
			for (int i = 0; i < stages.Length; i++)
			{
				string n = "LEVEL" + (i + 1);
				select.levels.Add(new Level
				{
					icon = Blank("level_" + opponentIds[i]),
					loadingBG = Blank("loading_" + opponentIds[i]),
					buttonElement = n + "_BUTTON",
					lockElement = n + "_LOCK",
					subTextElement = n + "_SUBTEXT",
					levelToLoad = stages[i],
					subtextID = opponentIds[i] + "_levelname",
					requiresOpponentID = i == 0 ? string.Empty : opponentIds[i - 1],
					offset = new Vector2(0, 40),
				});
			}
		}

		/// <summary>
		/// Build index 6: shows the picked opponent while the stage streams, then waits for Continue
		/// (into the stage) or Back (to the stage select).
		/// </summary>
		static void LoadingLevelScreen()
		{
			GameObject root = LoadingRoot("LoadingLevelScreen");
			LoadingScreen screen = root.GetComponent<LoadingScreen>();
			screen.waitBeforeFade = 0f;

			GameObject opponent = Child(root, "LevelLoading");
			LevelLoading level = opponent.AddComponent<LevelLoading>();
			level.background = Backdrop(opponent, "Opponent Background", null, -1);
			level.background_kilowog = Blank("background_kilowog");
			level.background_sinestro = Blank("background_sinestro");
			level.background_hammond = Blank("background_hammond");
			screen.screen = level;
			ViewportCamera(root);
			LeaderBoardOn(root);
		}

		/// <summary>A loading screen's root: the screen with its background, sounds and bar, the animated logo and a text generator.</summary>
		static GameObject LoadingRoot(string name)
		{
			// The logo comes first in the scene, so it has started when a screen that finds everything
			// streamed fades it out in its own first frame.
			GameObject logo = new GameObject("Logo");
			GameObject root = new GameObject(name);
			logo.transform.parent = root.transform;
			LoadingScreen screen = root.AddComponent<LoadingScreen>();
			screen.mouseOver = "mouseover";
			screen.clickSound = "mouseclick";
			screen.baseSet = new[] { "_MenuBackground" };
			screen.defaultMenuToLoad = "_LevelSelection";
			screen.barFG = Blank("loadingbar_fill");
			screen.background = Backdrop(root, "Loading Background", "loading_background", -1);

			Logo anim = logo.AddComponent<Logo>();
			anim.renderers = new Renderer[] { Quad(logo, "Logo Scroll") };
			anim.pulse = new Renderer[] { Quad(logo, "Logo Glow") };
			screen.logo = anim;

			GameObject text = new GameObject("TextGenerator");
			text.tag = "TextGenerator";
			TextGenerator generator = text.AddComponent<TextGenerator>();
			generator.textRenderLayer = 1 << LayerMask.NameToLayer("TextRender");
			generator.font = new Font();
			return root;
		}

		/// <summary>A full-screen sprite on its own layer camera, as the screens' background HUDIcon.</summary>
		static GUIVisual Backdrop(GameObject parent, string name, string texture, int depth)
		{
			GameObject go = Child(parent, name);
			Layer layer = go.AddComponent<Layer>();
			layer.Initialize(name, depth);
			Element element = go.AddComponent<Element>();
			element.elementName = name;
			element.layer = layer;
			element.rect = new Rect(0, 0, Screen.width, Screen.height);
			GUIVisual visual = go.AddComponent<GUIVisual>();
			visual.element = element;
			visual.sorting = GUIVisual.Sorting.background;
			if (texture != null)
				visual._texture = Blank(texture);
			return visual;
		}

		/// <summary>A textured quad of the logo art.</summary>
		static Renderer Quad(GameObject parent, string name)
		{
			GameObject go = Child(parent, name);
			go.AddComponent<MeshFilter>().mesh = new Mesh();
			MeshRenderer renderer = go.AddComponent<MeshRenderer>();
			Material material = new Material(Shader.Find("Transparent/Diffuse"));
			material.mainTexture = Blank(name.ToLowerInvariant().Replace(' ', '_'));
			renderer.sharedMaterial = material;
			return renderer;
		}

		/// <summary>A blank placeholder image.</summary>
		static Texture2D Blank(string name, int width = 4, int height = 4)
		{
			return new Texture2D(width, height) { name = name };
		}

		static GUIStyle TextStyle(int size)
		{
			GUIStyle style = new GUIStyle();
			style.fontSize = size;
			style.alignment = TextAnchor.MiddleCenter;
			style.normal.textColor = Color.white;
			return style;
		}
	}
}
