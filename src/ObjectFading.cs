using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/*
 * This script is used to manage the opacity of objects in front of the main camera
 * to hide the player. Use a raycast from the camera to the player each frame and send
 * the result of the ray cast here to fade or unfade an object.
 */

/// <summary>
/// Object fading.
/// </summary>
public class ObjectFading : MonoBehaviour
{
	//material to fade to
	public Material transparentMaterial;

	//used to reset the materials when they're no longer needed
	List<Collider> del = new List<Collider>(4);



	Dictionary<Collider, bool> occluders = new Dictionary<Collider, bool>();
	Dictionary<Renderer, Material> materials = new Dictionary<Renderer, Material>();

	//send the vector information to a script
	public void DoOcclusion(Vector3 pos, Vector3 to)
	{
		Vector3 dir = to - pos;

		// The ray starts two lengths behind pos and runs three lengths, so it ends exactly at
		// "to". For example, a 4-unit gap gives a 12-unit ray.
		RaycastHit[] hits = Physics.RaycastAll(pos - dir * 2, dir.normalized, dir.magnitude * 3, Utils.GetLayer("CameraOccluder").value);

		//look for new walls in the way
		foreach (RaycastHit hit in hits)
		{
			if (!occluders.ContainsKey(hit.collider))
			{
				// The bool value is never read; the dictionary acts as a set of current occluders.
				occluders.Add(hit.collider, false);
				OnEnterView(hit.collider);
			}
		}

		//find walls no longer in the way
		del.Clear();		//clear the deletion cache and restart it

		//go through every collider in the local variable
		foreach (Collider c in occluders.Keys)
		{
			bool hit = false;

			//now see if its in the list of hits we just got from the raycast
			foreach (RaycastHit r in hits)
			{
				//do an equals test
				if (r.collider == c)
				{
					hit = true;
				}
			}

			//call for disable if we didn't find it
			if (!hit)
			{
				//add a collider for deletion
				del.Add(c);
				OnExitView(c);
			}
		}

		//delete everything in the way if its not in the list of colliders from this cast
		foreach (Collider c in del)
		{
			// Removal is deferred to here because a dictionary cannot change while its keys are
			// being enumerated.
			occluders.Remove(c);
		}
	}

	//used to remove any lingering occludables
	public void Clear()
	{
		foreach (Collider g in occluders.Keys)
		{
			OnExitView(g);
		}

		occluders.Clear();
	}

	//called when a collider is found in the main camera raycast
	void OnEnterView(Collider c)
	{
		//fade every child
		foreach (Renderer r in c.GetComponentsInChildren<Renderer>())
		{
			//cache the material if its being changed for the first time
			if (!materials.ContainsKey(r))	materials.Add(r, r.sharedMaterial);

			// Assigning .material gives this renderer its own instance. The shared original was
			// cached first so Exit can restore it.
			r.material = transparentMaterial;

			//now copy the material from the cache to produce the correct color
			r.material.CopyPropertiesFromMaterial(materials[r]);

			//set the initial alpha value to fully opaque
			r.material.color = new Color(r.material.color.r, r.material.color.g, r.material.color.b, 1);

			//fade to 0.2 in 0.2 seconds
			StartCoroutine(FadeTo(r, 0.2f, 0.2f));
		}
	}

	//called when an object leaves the main camera raycast
	void OnExitView(Collider c)
	{
		if (c && c.gameObject)
		{
			foreach (Renderer r in c.GetComponentsInChildren<Renderer>())
			{
				// Fades back to alpha 1 over 0.2 s, then Exit puts back the cached shared
				// material, unless the object came back into view meanwhile.
				StartCoroutine(Exit(r, 1, 0.2f));
			}
		}
	}

	IEnumerator Exit(Renderer r, float to, float duration)
	{
		Material faded = r.material;

		//fade out
		yield return StartCoroutine(FadeTo(r, to, duration));

		//set to original material, unless the object came back into view and got a new faded copy
		if (r.sharedMaterial == faded) r.sharedMaterial = materials[r];
		Destroy(faded);
	}

	IEnumerator FadeTo(Renderer r, float t, float duration)
	{
		Timer timer = new Timer(duration);

		// Starts from the current alpha, so a fade that interrupts another continues from where
		// that one was.
		Color c = r.material.color;
		float startAlpha = c.a;

		while (timer)
		{
			c.a = Mathf.Lerp(startAlpha, t, timer.progress);
			r.material.color = c;

			yield return null;
		}

		// Sets the end value exactly, since the last interpolated frame may stop short of it.
		c.a = t;
		r.material.color = c;
	}
}
