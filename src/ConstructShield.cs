/*
 * A shield construct with a flare material. On select it holds the flare at zero alpha for half a
 * second. A trigger hit while lethal plays a deflection sound, flashes the flare and credits the
 * owner with a block score for the incoming construct's damage type. Stopping use deselects the
 * shield, which plays the deselection sound.
 */
using UnityEngine;
using System.Collections;

public class ConstructShield : Construct {
	public string deselectionSound = "construct_shield_activate_2";
	public string[] deflectionSounds = new string[]{"construct_shield_impact_1"};
	
	public Renderer flareRenderer;
	public Color flareColor;
	protected Material flareMaterial;
	protected Color fadedColor;
	
	protected override IEnumerator OnSelect() {
		flareMaterial = flareRenderer.material;
		fadedColor = flareMaterial.GetColor();
		fadedColor.a = 0.0f;
		Timer timer = new Timer(0.5f);
		while(timer) {
			flareMaterial.SetColor(fadedColor);
			yield return null;
		}
		flareMaterial.SetColor(fadedColor);
	}
	
	void OnTriggerEnter(Collider other) {
		// The lethality check uses the Construct found from this shield's own transform upward;
		// the incoming collider is read only for its damage type.
		Construct c = Utils.GetComponentInParents<Construct>(trans);
		if((c != null) && (c.isLethal)) {
			OnShieldHit();
			Construct cc = other.GetComponent<Construct>();
			if(cc) {
				Scoring.instance.DoBlockScore(owner.gameObject, cc.damageType);
			}
		}
	}
	
	public void OnShieldHit() {
		if((deflectionSounds.Length > 0) && trans) {
			ManagedAudio.GetClip(Utils.PickRandom(deflectionSounds)).PlayOnce(trans.position);
		}
		// Stopping by name first restarts the flash from the current colour when hits come in
		// quick succession.
		StopCoroutine("FlareUp");
		StartCoroutine("FlareUp");
	}
	
	/// <summary>
	/// Ramps up to flareColor in 0.05 s, holds it for 0.05 s, then fades back to the transparent
	/// colour over 0.3 s.
	/// </summary>
	IEnumerator FlareUp() {
		Timer timer = new Timer(0.05f);
		Color cur = flareMaterial.GetColor();
		Color src = cur;
		Color dst = flareColor;
		while(timer) {
			cur = Color.Lerp(src,dst,timer.progress);
			flareMaterial.SetColor(cur);
			yield return null;
		}
		flareMaterial.SetColor(flareColor);
		yield return new WaitForSeconds(0.05f);
		timer = new Timer(0.3f);
		src = flareColor;
		dst = fadedColor;
		while(timer) {
			cur = Color.Lerp(src,dst,timer.progress);
			flareMaterial.SetColor(cur);
			yield return null;
		}
		flareMaterial.SetColor(fadedColor);
	}
	
	protected override IEnumerator OnStopUsing() {
		Deselect();
		yield break;
	}

	#region MessageSink
	protected override IEnumerator OnDeselect() {
		if(!string.IsNullOrEmpty(deselectionSound)) {
			ManagedAudio.GetClip(deselectionSound).PlayOnce(transform.position);
		}
		yield break;
	}
	#endregion
}
