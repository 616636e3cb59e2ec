/*
 * Offers the same static fade API as Fader, but paints a tinted texture from OnGUI instead of a GL
 * quad. The color, alpha and fading flag are static and shared. Every fade call first fetches or
 * creates the component through instance. Because OnDisable also destroys the GameObject, Clear or
 * a fade that ends at zero alpha removes the object entirely. The next call then builds a fresh
 * one, with alpha reset to zero and the RGB kept.
 */
using UnityEngine;
using System.Collections;
  
public class FaderOnGUI : MonoBehaviour {
  public const int fadeDepth = -1000;
  
  private static FaderOnGUI _instance = null;
  private static Texture2D _black;
  
  public static FaderOnGUI instance {
    get {
      if (!_instance) {
        GameObject obj = new GameObject("FaderOnGUI");
        _instance = (FaderOnGUI)obj.AddComponent(typeof(FaderOnGUI));
      }
      return _instance;
    }
  }

  /// <summary>
  /// The texture is plain white, so GUI.color alone decides the color and opacity that get drawn.
  /// </summary>
  public static Texture black {
    get {
      if (!_black) {
        _black = new Texture2D(2,2);
        Color[] white = { Color.white, Color.white, Color.white, Color.white };
        _black.SetPixels( white );
        _black.Apply(false);
      }
      return _black;
    }
  }
  
  private static bool _fading = false;
  
  public static bool fading {
    get {
      return _fading;
    }
  }
  
  /// <summary>
  /// Runs on disable, not destroy, so every Clear or completed fade-in drops the static instance
  /// and destroys its GameObject; a new one is created next time.
  /// </summary>
  private void OnDisable() {
    _instance = null;
    Destroy(gameObject);
    _fading = false;
    fadeColor.a = 0.0f;
    useGUILayout = false;
  }
  
  private static Color fadeColor = Color.black;
  public static Color color {
    get {
      return fadeColor;
    }
    set {
      // Only RGB is taken; alpha stays under the control of the fade methods.
      fadeColor.r = value.r;
      fadeColor.g = value.g;
      fadeColor.b = value.b;
    }
  }
  
  void OnGUI () {
    if (fadeColor.a > 0.0f) {
      // Drawing under the identity matrix ignores any GUI scaling set by other scripts. The saved
      // matrix is restored afterwards so that later GUI code is unaffected.
      Matrix4x4 savedMat = GUI.matrix;
      GUI.matrix = Matrix4x4.identity;
      // In Unity, lower GUI depth draws in front, so -1000 puts the cover above other OnGUI
      // content.
      GUI.depth = fadeDepth;
      GUI.color = fadeColor;
      // A 10-pixel margin on every side keeps the edges covered even with rounding.
      GUI.DrawTexture(new Rect(-10, -10, Screen.width + 20, Screen.height + 20), black);
      GUI.matrix = savedMat;
    }
  }
  
  public static Coroutine FadeIn(float time) {
    instance.enabled = true;
    // The fading flag is only true while a Fade coroutine runs, so this stops an unfinished fade
    // before a new one starts from the current alpha.
    if (_fading) instance.StopAllCoroutines();
    return instance.StartCoroutine(instance.Fade(fadeColor.a, 0.0f, time));
  }
  
  public static Coroutine FadeOut(float time) {
    instance.enabled = true;
    if (_fading) instance.StopAllCoroutines();
    return instance.StartCoroutine(instance.Fade(fadeColor.a, 1.0f, time));
  }
  
  public static Coroutine FadeTo(float to, float time) {
    if (_fading) instance.StopAllCoroutines();
    return instance.StartCoroutine(instance.Fade(fadeColor.a, to, time));
  }
  
  public static void Clear() {
    instance.StopAllCoroutines();
    _fading = false;
    fadeColor.a = 0.0f;
    instance.enabled = false;
  }
  
  public static void Maxxed() {
  	instance.enabled = true;
    instance.StopAllCoroutines();
    _fading = false;
    fadeColor.a = 1.0f;
  }
  
  private IEnumerator Fade(float sourceAlpha, float targetAlpha, float time) {
    instance.enabled = true;
  	_fading = true;
    fadeColor.a = sourceAlpha;
    yield return 1;
    float startTime = Time.realtimeSinceStartup;
    while (Time.realtimeSinceStartup - startTime < time) {
      yield return 1;
      fadeColor.a = Mathf.Lerp(sourceAlpha, targetAlpha, (Time.realtimeSinceStartup - startTime) / time);
    }
    yield return 1;
    fadeColor.a = targetAlpha;
    _fading = false;
    // Disabling here runs OnDisable, which destroys this GameObject and clears the static
    // instance.
    if (fadeColor.a == 0.0f) {
      instance.enabled = false;
    }
  }
  
}
