/*
 * When the object starts, fades every child light from zero up to its initial intensity over
 * fadeInDuration seconds, then sets the exact original values.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class FadeInLights : MonoBehaviour {
	
	public float fadeInDuration = 0.5f;
	
	// Use this for initialization
	IEnumerator Start () {
		var lights = GetComponentsInChildren<Light>();
		// Intensities are stored before zeroing because they are the lerp targets.
		var intensities = new Dictionary<Light, float>();
		if (lights != null) {
			foreach (var li in lights) {
				intensities.Add (li, li.intensity);
				li.intensity = 0f;
			}
			
			var timer = new Timer(fadeInDuration);
			while (timer) {
				foreach (var li in lights) {
					li.intensity = Mathf.Lerp(0f, intensities[li], timer.progress);
				}
				yield return null;
			}
			// The final pass ensures each light ends exactly at its original value.
			foreach (var li in lights) {
				li.intensity = intensities[li];
			}
		}
	}
}
