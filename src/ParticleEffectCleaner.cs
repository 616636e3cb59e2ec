/*
 * Shuts down an effect gracefully. CleanUp stops every child particle emitter, captures the
 * renderers and starts FadeAndDie. FadeAndDie fades child lights and renderer alpha to zero over
 * the given duration, waits until no emitter has live particles, and then destroys the whole
 * object. CleanUp must come first, since the coroutines read the arrays it fills.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ParticleEffectCleaner : MonoBehaviour {
	Transform trans;
	Transform parentTrans;
	Transform cam;
	ParticleEmitter[] pems;
	Renderer[] rens;
	
	public void CleanUp () {
		CleanUp(0.5f);
	}
	
	public void CleanUp (float fadeDuration) {
		// Emission stops at once, but particles already alive keep playing until WaitForEmitters
		// sees none left.
		pems = GetComponentsInChildren<ParticleEmitter>();
		foreach (var pem in pems) {
			pem.emit = false;
		}
		
		rens = GetComponentsInChildren<Renderer>();
		
		// The string overload passes the single duration argument.
		StartCoroutine("FadeAndDie", fadeDuration);
	}
	
	IEnumerator WaitForEmitters () {
		// With no emitters the wait ends immediately; otherwise live particles from non-null
		// emitters are summed once per frame until the sum reaches zero.
		if (pems != null && pems.Length > 0) {
			while (true) {
				int parts = 0;
				foreach (var pem in pems) {
					if (pem != null) {
						parts += pem.particles.Length;
					}
				}
				
				if (parts > 0) {
					yield return null;
				} else {
					yield break;
				}
			}
		}
	}
	
	IEnumerator FadeAndDie (float fadeDuration) {
		var lights = GetComponentsInChildren<Light>();
		var intensities = new Dictionary<Light, float>();
		if (lights != null) {
			foreach (var li in lights) {
				intensities.Add (li, li.intensity);
			}
		}
		
		// Starting alphas are the lerp sources, so they are read before the first frame changes
		// them.
		var alphas = new Dictionary<Renderer, float>();
		if (rens != null) {
			foreach (var ren in rens) {
				alphas.Add (ren, Utils.GetColor(ren.material).a);
			}
		}
		
		var timer = new Timer(fadeDuration);
		while (timer) {
			if (lights != null) {
				foreach (var li in lights) {
					li.intensity = Mathf.Lerp(intensities[li], 0f, timer.progress);
				}
			}
			if (rens != null) {
				foreach (var ren in rens) {
					// Renderers destroyed during the fade are skipped.
					if (ren != null) {
						float alpha = Mathf.Lerp(alphas[ren], 0f, timer.progress);
						Color col = Utils.GetColor(ren.material);
						col.a = alpha;
						Utils.SetColor(ren.material, col);
					}
				}
			}
			yield return null;
		}
		
		yield return StartCoroutine(WaitForEmitters());
		
		// Destruction happens only after both the fade and the particle wait have finished.
		Utils.SafeDestroy(gameObject);
	}
}
