/*
 * Line-renderer beam between two points that holds for beforeFadeoutTime, fades its material
 * colour to transparent black over fadeoutTime and then destroys itself. Create instantiates a
 * prefab and starts all of this in one call.
 */
using UnityEngine;
using System.Collections;

public class ParticleBeam: MonoBehaviour {
	public float texturePerMeter = 0.2f;
	public float trailSpeed = 1.0f;
	public float trailSize = 1.0f;
	public float beforeFadeoutTime = 0.2f;
	public float fadeoutTime = 1.0f;
	
	public int animatedPointCount = 6;
	Renderer ren;
	float curOffset = 0.0f;
	private LineRenderer _line;
	Vector3 src;
	
	LineRenderer line {
		get {
			// The renderer is fetched on first use, so SetPosition works right after Instantiate.
			if(_line == null){
				_line = GetComponent<LineRenderer>();
			}
			return _line;
		}
	}
	
	IEnumerator FadeOut(){
		Color min = new Color(0.0f, 0.0f, 0.0f, 0.0f);
		// The starting colour is read once, before the wait, and the fade starts from it.
		Color cur = line.material.color;
		
		yield return new WaitForSeconds(beforeFadeoutTime);
		
		Timer timer = new Timer(fadeoutTime);
		while(timer){
			line.material.color = Color.Lerp(cur, min, timer.progress);			
			yield return null;
		}
		Utils.SafeDestroy(gameObject);
	}
	
	public void SetPosition(Vector3 shootFrom, Vector3 aimAt){
		src = shootFrom;
		line.SetPosition(0, src);
		line.SetPosition(1, aimAt);
		StartCoroutine("FadeOut");
	}
	
	public static ParticleBeam Create(GameObject prefab, Vector3 src, Vector3 aimAt){
		GameObject obj = (GameObject)Instantiate(prefab, Vector3.zero, Quaternion.identity);
		ParticleBeam beam = obj.GetComponent<ParticleBeam>();
		beam.SetPosition(src, aimAt);
		return beam;
	}
}
