/*
 * Breaks an object apart once, when Break is called or on Start if explodeOnStart is set. Break
 * plays a random break sound, spawns the break effect, pushes each child rigidbody away from a
 * centre point and stops the pieces colliding with those under the "FloatMode" object. It then
 * starts two coroutines: MakeInert strips rigidbodies and colliders not in the keep lists, and
 * FadeOut fades every mesh renderer to zero and destroys the object.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class BreakStuff : MonoBehaviour
{
	public Transform forceOrigin;
	public bool explodeOnStart = true;
	Vector3 avg = Vector3.zero;
	
	public float power = 200;
	public float inertAfterSeconds = 3;
	public float fadeAfterSeconds = 3;
	public float fadeTime = 3;
	
	public Material fadeMaterial;
	
	public string[] breakSounds;
	
	public List<GameObject> keepCollidersOf;
	public List<GameObject> keepRigidBodiesOf;
	
	Rigidbody[] bodies;
	Collider[] colliders;
	Renderer[] renderers;
	
	public Transform breakEffectLocation;
	public GameObject breakEffect;
	
	void Start()
	{
		if(explodeOnStart)
			Break();
	}
	
	protected bool broken;
	
	public void Break()
	{
		// The broken flag makes later calls do nothing, so sounds and forces never repeat.
		if(broken)
			return;
		broken = true;
		if(breakSounds.Length > 0)
			ManagedAudio.GetClip(Utils.PickRandom(breakSounds)).PlayOnce(transform.position);
		if(breakEffect != null)
			Instantiate(breakEffect, breakEffectLocation.position, breakEffectLocation.rotation);
		
		renderers = GetComponentsInChildren<MeshRenderer>();
		bodies = GetComponentsInChildren<Rigidbody>();
		colliders = GetComponentsInChildren<Collider>();
		
		// The push centre is forceOrigin if set, else the mean of the renderer bounds centres; for
		// centres at (0,0,0) and (2,0,0) it is (1,0,0).
		if(forceOrigin != null)
			avg = forceOrigin.position;
		else
		{
			foreach(Renderer r in renderers)
				avg += r.bounds.center;
			avg /= renderers.Length;
		}
		
		foreach(Rigidbody r in bodies)
		{
			// Pieces without a renderer get no push, only the spin below.
			if(r.renderer != null)
				r.AddForce((r.renderer.bounds.center - avg).normalized * power);
			// Random.value lies in 0..1, so every torque component is non-negative.
			r.AddTorque(new Vector3(Random.value, Random.value, Random.value));
		}
		
		GameObject floatMode = GameObject.FindWithTag("FloatMode");
		if(floatMode)
		{
			Collider[] colliders2 = floatMode.GetComponentsInChildren<Collider>();
			
			foreach(Collider c2 in colliders2)
			foreach(Collider c1 in colliders)
			{
				Physics.IgnoreCollision(c2, c1);
			}
			
		}
		
		StartCoroutine("MakeInert");
		StartCoroutine("FadeOut");
	}
	
	IEnumerator FadeOut()
	{
		if(fadeMaterial)
			foreach(Renderer ren in renderers)
				ren.material = fadeMaterial;
		
		yield return new WaitForSeconds(fadeAfterSeconds);
		
		// CleanUp receives fadeTime so children can time their own cleanup to the fade.
		BroadcastMessage("CleanUp", fadeTime, SendMessageOptions.DontRequireReceiver);
		
		Timer timer = new Timer(fadeTime);
		
		// The start colour is read from the first renderer only and then applied to all of them.
		Color start = Utils.GetColor(renderers[0].material);
		// Multiplying by zero clears alpha as well as the colour channels.
		Color dest = start * 0;
		Color col = start;
		while(timer)
		{
			col = Color.Lerp(start, dest, timer.progress);
			
			foreach(Renderer ren in renderers)
				Utils.SetColor(ren.material, col);
			yield return null;
		}
		Utils.SafeDestroy(gameObject);
	}
	
	IEnumerator MakeInert()
	{
		yield return new WaitForSeconds(inertAfterSeconds);
		foreach(Rigidbody r in bodies)
		{
			if(!keepRigidBodiesOf.Contains(r.gameObject))
				Destroy(r);
		}
		foreach(Collider c in colliders)
		{
			if(!keepCollidersOf.Contains(c.gameObject))
				Destroy(c);
		}
	}
}
