/*
 * Draws a loading logo with two rotating, pulsing flares behind it. The component stays disabled
 * until FadeIn is called and the level is ready. Alpha then rises to 1 over one second while
 * Animate updates the flares every frame.
 */
using UnityEngine;
using System.Collections;

public class LoadingLogo : MonoBehaviour {
	
	private float alpha;
	
	private float flare1Angle;
	private float flare2Angle;
	
	private float flare1Scale = 1f;
	private float flare2Scale = 1f;
	
	void Start () {
		enabled = false;
	}

	public Coroutine FadeIn() {
		return StartCoroutine("FadeInImpl");
	}
	
	private IEnumerator FadeInImpl() {
		yield return LevelInitialization.WaitUntilReady();
		enabled = true;
		StartCoroutine("Fade", new FadeParam(1f, 1f));
		StartCoroutine("Animate");
	}
	
	internal struct FadeParam {
		public float to;
		public float duration;
		
		public FadeParam(float toalpha, float dur) {
			to = toalpha;
			duration = dur;
		}
	}
	
	private IEnumerator Fade(FadeParam param) {
		Timer t = new Timer(param.duration);
		
		float from = alpha;
		
		while(t) {
			alpha = Mathf.Lerp(from, param.to, t.progress);
			yield return null;
		}
		
		alpha = param.to;
	}
	
	public Coroutine FadeOut(float fadeOutTime) {
		// Stopping the running fade keeps two fades from writing alpha at once; the new fade
		// starts from the current alpha.
		StopCoroutine("Fade");
		return StartCoroutine("Fade", new FadeParam(0f, fadeOutTime));
	}
	
	private IEnumerator Animate() {
		while(true) {
			flare1Angle += 10f * Time.deltaTime;
			flare2Angle -= 1f * Time.deltaTime;
			
			// The first flare's scale swings between 1 and 1.1 about every 3.1 seconds, and the
			// second's between 0.7 and 1 about every 12.6 seconds.
			flare1Scale = Mathf.Lerp(1f, 1.1f, 0.5f * (Mathf.Sin(Time.time * 2f) + 1f));
			flare2Scale = Mathf.Lerp(0.7f, 1f, 0.5f * (Mathf.Cos(Time.time * 0.5f) + 1f));
			
			yield return null;
		}
	}
	
	void OnGUI () {
		
		GUI.color = new Color(1f, 1f, 1f, alpha);
		
		Vector2 piv = Utils.Center(Master2D.Rectangle("LOADING_LOGO"));
		
		GUIUtility.RotateAroundPivot(flare1Angle, piv);
		GUIUtility.ScaleAroundPivot(Vector2.one * flare1Scale, piv);
		Master2D.Image("LOADING_FLARE_1");
		// Resetting the matrix stops each flare's rotation and scale from stacking onto the next
		// image.
		GUI.matrix = Matrix4x4.identity;
		
		GUIUtility.RotateAroundPivot(flare2Angle, piv);
		GUIUtility.ScaleAroundPivot(Vector2.one * flare2Scale, piv);
		Master2D.Image("LOADING_FLARE_2");
		GUI.matrix = Matrix4x4.identity;
		
		Master2D.Image("LOADING_LOGO");
	}
}
