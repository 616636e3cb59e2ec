using System.Collections;
using System.Collections.Generic;

using UnityEngine;

/// <summary>
/// Fades the material alpha of every renderer under this object, e.g. the menu's particles.
/// </summary>
public class ParticleFader : MonoBehaviour
{
	private float targetAlpha;
	private float fadeDuration;
	
	/// <summary>
	/// Fades from the current alphas to alpha over duration seconds. A new fade replaces a running
	/// one.
	/// </summary>
	public void FadeTo(float alpha, float duration)
	{
		targetAlpha = alpha;
		fadeDuration = duration;
		StopCoroutine("Fade");
		StartCoroutine("Fade");
	}
	
	IEnumerator Fade()
	{
		Renderer[] rens = GetComponentsInChildren<Renderer>();
		Dictionary<Renderer, float> alphas = new Dictionary<Renderer, float>();
		foreach(Renderer ren in rens)
		{
			alphas.Add(ren, Utils.GetColor(ren.material).a);
		}
		
		Timer t = new Timer(fadeDuration);
		while(t)
		{
			SetAlphas(rens, alphas, t.progress);
			yield return null;
		}
		SetAlphas(rens, alphas, 1);
	}
	
	void SetAlphas(Renderer[] rens, Dictionary<Renderer, float> alphas, float progress)
	{
		foreach(Renderer ren in rens)
		{
			if(ren)
			{
				Color col = Utils.GetColor(ren.material);
				col.a = Mathf.Lerp(alphas[ren], targetAlpha, progress);
				Utils.SetColor(ren.material, col);
			}
		}
	}
}
