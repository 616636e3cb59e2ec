/*
 * Shows the opponent image for the scene about to load and cross-fades it against the menu
 * background. Start picks the 2D element and background texture from LoadingScreen.menuToLoad and
 * finds the MenuBackground by tag. FadeIn and FadeOut then move alpha while setting the menu
 * background's alpha to its complement.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class LevelLoading : MonoBehaviour {

	private float alpha;
	public HUDIcon background;
	public Texture2D background_kilowog;
	public Texture2D background_sinestro;
	public Texture2D background_hammond;

	public float fadeInTime = 1.5f;

	private Texture2D curBG;
	private MenuBackground menuBackground;
	private string element2D = "OPPONENT_IMAGE_KILOWOG";
	private void Start() {
		// A scene name that matches none of the three cases keeps the default element and leaves
		// curBG null.
		switch (LoadingScreen.menuToLoad) {
		case "Stage01 - PlanetOA - Kilowog":
			element2D = "OPPONENT_IMAGE_KILOWOG";
			curBG = background_kilowog;
			break;
		case "Stage02 - PlanetOA - Sinestro":
			element2D = "OPPONENT_IMAGE_SINESTRO";
			curBG = background_sinestro;
			break;
		case "Stage03 - Hangar - Dr Hammondv2":
			element2D = "OPPONENT_IMAGE_HAMMOND";
			curBG = background_hammond;
			break;
		}
		menuBackground = GameObject.FindWithTag("MenuBackground").GetComponent<MenuBackground>();
		background.texture = curBG;
	}

	public Coroutine FadeIn() {
		return FadeIn(fadeInTime);
	}

	public Coroutine FadeIn(float fadeTime) {
		return StartCoroutine("FadeInImpl", fadeTime);
	}

	private IEnumerator FadeInImpl(float fadeTime) {
		alpha = 0;
		Timer t = new Timer(fadeTime);
		while (t) {
			alpha = t.progress;
			// The two alphas always add up to 1. Halfway through, the image and the menu
			// background are both at 0.5.
			menuBackground.background.alpha = 1 - alpha;
			yield return null;
		}
		alpha = 1;
		menuBackground.background.alpha = 0;
	}

	public Coroutine FadeOut(float time) {
		// Stops any running fade-in so that only one fade writes alpha. The fade-out then starts
		// from wherever the fade-in stopped.
		StopCoroutine("FadeInImpl");
		return StartCoroutine("FadeOutImpl", time);
	}

	private IEnumerator FadeOutImpl(float time) {
		float from = alpha;
		Timer t = new Timer(time);
		while (t) {
			alpha = Mathf.Lerp(from, 0, t.progress);
			menuBackground.background.alpha = 1 - alpha;
			yield return null;
		}
		alpha = 0;
		menuBackground.background.alpha = 1;
		// Disabling the component stops OnGUI from drawing the image.
		enabled = false;
	}

	private void OnGUI() {
		GUI.depth = 10;
		GUI.color = new Color(1, 1, 1, alpha);
		Master2D.Image(element2D);
	}
}
