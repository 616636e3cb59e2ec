/*
 * A short-lived line from muzzle to target. Create clones the prefab and sets both endpoints,
 * tiling the texture in proportion to the distance. Start then scrolls the texture offset from 1
 * to the negative tiling over trailDuration and destroys the object.
 */
using UnityEngine;
using System.Collections;

[RequireComponent(typeof(LineRenderer))]
public class MachineGunTrail : MonoBehaviour {
	public float texturePerMeter = 0.2f;
	public float trailDuration = 0.1f;
	public float trailSpeed = 40.0f;
	public float trailSize = 0.6f;
	// Mutables
	float distance;
	Renderer ren;
	private LineRenderer _line;
	private LineRenderer line {
		get {
			if (_line == null) {
				_line = GetComponent<LineRenderer>();
				// Set on first access, so SetPosition works even though it runs before Start.
				_line.SetVertexCount(2);
			}
			
			return _line;
		}
	}
	
	IEnumerator Start () {
		ren = renderer;
		ren.material.mainTextureOffset = new Vector2(1.0f, 0.0f);
		
		// Linear growth/wipe-out animation
		float startTime = Time.time;
		while (Time.time - startTime < trailDuration) {
			// For a 10 m shot at 0.2 per metre the tiling is 2, and the offset slides from 1 to
			// -2.
			Vector2 targetOffset = new Vector2(-distance * texturePerMeter, 0.0f);
			ren.material.mainTextureOffset = Vector3.Lerp(new Vector2(1, 0), targetOffset, (Time.time - startTime) / trailDuration);
			yield return null;
		}
		
		Utils.SafeDestroy(gameObject);
	}
	
	public void SetPosition (Vector3 shootFrom, Vector3 aimAt) {
		distance = Vector3.Distance(shootFrom, aimAt);
		line.SetPosition(0, shootFrom);
		line.SetPosition(1, aimAt);
		line.material.mainTextureScale = new Vector2(distance * texturePerMeter, 1.0f);
	}
	
	/**
	 * prefab: The game-object that has the LineRenderer component attached to it. It's the base from which we will clone our trails.
	 */
	public static void Create (GameObject prefab, Vector3 src, Vector3 aimAt) {
		GameObject newTrail = (GameObject) Instantiate(prefab, Vector3.zero, Quaternion.identity);
		MachineGunTrail newTrailScript = newTrail.GetComponent<MachineGunTrail>();
		newTrailScript.SetPosition(src, aimAt);
	}
}
