/*
 * Draws a screen-covering quad in the fade color for each rendering camera, and animates that
 * color's alpha with coroutines on one lazily created component. The color, alpha and fading flag
 * are all static, so every caller shares one fade. Each new fade starts from the current alpha and
 * stops a fade that is already running. Fade disables the component when it ends at zero alpha.
 * Clear zeroes the alpha and disables the component, while Maxxed leaves a fully opaque cover with
 * no fade running.
 */
using UnityEngine;
using System.Collections;

public class Fader : MonoBehaviour {
  public const int fadeDepth = -1000;
  /// <summary>
  /// The material getter compiles this source at runtime. It blends by source alpha, writes no
  /// depth, always passes the depth test and sits in the overlay queue, so the quad draws over the
  /// scene.
  /// </summary>
  public const string shader = "Shader \"Hidden/Fader\"{\tProperties\t{\t}\tCategory\t{\t    Tags { \"Queue\"=\"Overlay\" }\t    Lighting Off\t\tBlend SrcAlpha OneMinusSrcAlpha\t\tZWrite Off\t    ZTest Always\t    ColorMask RGB\t    BindChannels \t    {\t        Bind \"Color\", color\t        Bind \"Vertex\", vertex\t    }\t    SubShader\t    {\t        Pass\t        {\t        }\t    }\t}}";

  
  private static Fader _instance = null;
  private static Material _material = null;
  
  public static Fader instance {
    get {
      // The implicit Unity object test also treats a destroyed component as missing, so a new
      // GameObject is created after OnDestroy.
      if (!_instance) {
        GameObject obj = new GameObject("Fader");
        _instance = (Fader)obj.AddComponent(typeof(Fader));        
      }
      return _instance;
    }
  }
  
  public static Material material {
    get {
      if (!_material) {
        _material = new Material(Fader.shader);
        // The material survives scene loads, so it is built only once per run.
        Object.DontDestroyOnLoad(_material);
      }
      return _material;
    }
  }
  
  private static bool _fading = false;
  
  public static bool fading {
    get {
      return _fading;
    }
  }
  
  private void OnDestroy() {
    _instance = null;
    _fading = false;
    // Only the alpha is reset; the RGB set through color carries over to the next instance.
    fadeColor.a = 0.0f;
  }
  
  private static Color fadeColor = Color.black;
  public static Color color {
    get {
      return fadeColor;
    }
    // Only RGB is copied. Alpha is driven solely by the fade methods, so any alpha in the assigned
    // value is ignored.
    set {
      fadeColor.r = value.r;
      fadeColor.g = value.g;
      fadeColor.b = value.b;
    }
  }
  
  private void OnRenderObject() {
    // Skips cameras for which Utils.ContainsLayer matches the named layer, and skips drawing
    // entirely while the cover is fully transparent.
    if (Utils.ContainsLayer(Camera.current.cullingMask , "InvisiWallAndRefraction") || fadeColor.a == 0.0f) {
			return;
		}
    
    GL.PushMatrix();
    // LoadOrtho maps 0..1 onto the whole viewport, so the four vertices below span the full
    // screen.
    GL.LoadOrtho();
    
    material.SetPass(0);
    GL.Begin(GL.QUADS);
    GL.Color(fadeColor);
    GL.Vertex(new Vector3(0, 0, 0));
    GL.Vertex(new Vector3(0, 1, 0));
    GL.Vertex(new Vector3(1, 1, 0));
    GL.Vertex(new Vector3(1, 0, 0));
    GL.End();
    
    GL.PopMatrix();
  }
  
  public static Coroutine FadeIn(float time) {
    instance.enabled = true;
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
    // Starts from the current alpha: at alpha 0.5, FadeTo(1, 2) ramps from 0.5 to 1 over two
    // seconds.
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
    // One frame passes before the start time is read, so the ramp is timed from the following
    // frame.
    yield return 1;
    // Real time is used, so the fade keeps its speed when Time.timeScale is zero.
    float startTime = Time.realtimeSinceStartup;
    while (Time.realtimeSinceStartup - startTime < time) {
      yield return 1;
      // Lerp clamps its factor to 0..1. With source 0, target 1 and time 2, alpha is 0.25 at 0.5 s
      // elapsed. If time is 0 or less, the loop is skipped.
      fadeColor.a = Mathf.Lerp(sourceAlpha, targetAlpha, (Time.realtimeSinceStartup - startTime) / time);
    }
    yield return 1;
    // This snaps to the exact target, because the last lerp inside the loop can stop short of it.
    fadeColor.a = targetAlpha;
    _fading = false;
    if (fadeColor.a == 0.0f) {
      instance.enabled = false;
    }
  }
}
