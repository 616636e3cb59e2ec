/*
 * Fades every child renderer's material alpha together while two endless animations run: each
 * renderer in `renderers` scrolls its texture, and each renderer in `pulse` pulses its alpha
 * scaled by the shared `alpha` field. FadeTo is the entry point. It starts FadeImpl, which starts
 * one Fade per renderer in `all` and one FadeAlpha that moves the shared value Pulse reads.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Logo : MonoBehaviour {

	private List<Renderer> all;

	public Renderer[] renderers;
	public Renderer[] pulse;
	private float alpha;

	private void Start () {
		all = new List<Renderer>(GetComponentsInChildren<Renderer>());

		// Runs before the pulse renderers are taken out of `all`, so this zero fade also reaches
		// their materials.
		FadeTo(0.0f, 0.0f);

		alpha = 0.0f;

		// Pulse renderers are dropped so later fades leave their colour to Pulse, which follows
		// `alpha` instead.
		foreach (Renderer r in pulse)
			all.Remove(r);

		foreach (Renderer r in renderers)
			StartCoroutine("Animate", r);

		foreach (Renderer r in pulse)
			StartCoroutine("Pulse", r);
	}

	/// <summary>
	/// Returns the FadeImpl coroutine so callers can yield on it.
	/// </summary>
	public Coroutine FadeTo(float to, float duration)
	{

		// This must be done to avoid clashes with the other types of animation
		StopCoroutine("FadeImpl");
		StopCoroutine("Fade");
		StopCoroutine("FadeAlpha");

		return StartCoroutine("FadeImpl", new FadeData(to, duration, null));

	}
	/// <summary>
	/// Exists because StartCoroutine by name passes only one argument. `ren` is null for the
	/// alpha-only fade.
	/// </summary>
	internal struct FadeData
	{
		public float to;
		public float dur;
		public Renderer ren;
		public FadeData(float t, float d, Renderer r) {
			to = t; dur = d; ren = r;
		}
	}

	private IEnumerator FadeImpl(FadeData f)
	{

		for(int i = 0; i < all.Count; i ++)
		{
			StartCoroutine("Fade", new FadeData(f.to, f.dur, all[i]));
		}

		// Only FadeAlpha is awaited; the per-renderer fades run alongside it.
		yield return StartCoroutine("FadeAlpha", new FadeData(f.to, f.dur, null));
		
	}

	private IEnumerator FadeAlpha(FadeData fd)
	{
		float from = alpha;
		
		Timer t = new Timer(fd.dur);
		
		while(t)
		{
			alpha = Mathf.Lerp(from, fd.to, t.progress);
			yield return null;
		}

		alpha = fd.to;
	}
	
	private IEnumerator Fade(FadeData fd)
	{
		// Only alpha moves, and the RGB comes from the material's current colour.
		Color from = fd.ren.material.color;
		Color to = from; to.a = fd.to;
		
		Timer t = new Timer(fd.dur);
		
		while(t)
		{
			fd.ren.material.color = Color.Lerp(from, to, t.progress);
			yield return null;
		}

		fd.ren.material.color = to;
	}

	private IEnumerator Animate(Renderer r)
	{
		Material m = r.material;

		while(true)
		{
			m.mainTextureOffset += new Vector2(0f, -.1f) * Time.deltaTime;
			yield return null;
		}
	}

	private IEnumerator Pulse(Renderer r)
	{
		Material m = r.material;

		while(true)
		{
			// PingPong(Time.time, 1) swings 0→1→0 over two seconds, so with alpha 0.8 the pulse
			// ranges from 0.4 to 0.8.
			m.color = new Color(1f, 1f, 1f, (0.5f + Mathf.PingPong(Time.time, 1f) * .5f) * alpha);
			yield return null;
		}
	}
}
