/*
 * Plays a character's flight cutscene. The character lifts three quarters of the way toward a
 * tagged target while the camera shakes under a looping wind sound, then drops onto the target and
 * gets control back. SwitchToAnimationCamera, FlyUp and FlyIn start the phases. Shake, started by
 * the first, is stopped by name in FlyInImpl. The character's actions are blocked through
 * character.meta from the start of FlyUpImpl until FlyInImpl ends. Trail renderers under this
 * object fade in for the lift and fade out after landing.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class FlightCutscene : MonoBehaviour
{
	public CameraScript fixedSpot;
	public Transform cameraAnimationBone;

	/// <summary>
	/// Start looks up the target by this tag; if no object has it, target and character stay null.
	/// </summary>
	public string targetTransformTag = "FlightCutSceneTargetPlayer";

	private Transform target;
	private Character character;

	public GameObject poofEffect;
	public Transform poofBone;
	public ParticleEmitter ringEffect;
	public ParticleEmitter speedEffect;

	private CameraControl ctrl;
	private CameraFollowAnimation follow;

	private List<Renderer> trails = new List<Renderer>();

	public float upDuration = 4f;
	public float inDuration = 1f;

	public string flightStart = "flightswoosh";
	public string flightLoop = "flightwind";

	private ManagedClip loopClip;
	private AudioSource loopSrc;

	private void Start ()
	{
		trails.AddRange(GetComponentsInChildren<TrailRenderer>());
		GameObject t = GameObject.FindWithTag(targetTransformTag);

		if (t)
		{
			target = t.transform;
			character = GetComponent<Character>();
		}
	}

	void SwitchToAnimationCamera()
	{
		GameObject go = GameObject.FindWithTag("CameraSystem");
		follow = go.GetComponent<CameraFollowAnimation>();
		follow.cameraNode = cameraAnimationBone;

		ctrl = go.GetComponent<CameraControl>();
		ctrl.CrossFade(follow, 0.5f);

		// Started by name so that FlyInImpl can stop it with StopCoroutine("Shake"). After a 2
		// second delay it starts the wind loop and shakes the camera.
		StartCoroutine("Shake", 2f);
	}

	void FlyUp()
	{
		StartCoroutine("FlyUpImpl");
	}

	IEnumerator FlyUpImpl()
	{
		ringEffect.emit = true;

		foreach (var t in trails)
		{
			StartCoroutine("FadeInTrail", t);
		}

		character.meta.PreventAll();

		character.animation["jumpscene_prep"].normalizedTime = 0;
		character.animation.CrossFade("jumpscene_prep");

		// The lift, the cut to the fixed camera and the swoosh all start once the prep animation
		// is 70% through, not at its start.
		while (character.animation["jumpscene_prep"].normalizedTime < 0.7f)
		{
			yield return null;
		}

		if (ctrl)
		{
			ctrl.CrossFade(fixedSpot, 0.3f);
		}

		ManagedAudio.GetClip(flightStart).PlayOnce(transform.position);

		if (poofEffect != null) Instantiate(poofEffect, poofBone.position, Quaternion.identity);
		StartCoroutine("MoveUp");


		while (character.animation["jumpscene_prep"].normalizedTime < 1)
		{
			yield return null;
		}

		character.animation.CrossFade("jumpscene_loop");
	}

	IEnumerator Shake(float t)
	{
		yield return new WaitForSeconds(t);

		loopClip = ManagedAudio.GetClip(flightLoop);
		loopSrc = loopClip.PlayOnce(gameObject);
		// The loop source starts at the volume the channel gives for 0 and is handed to the
		// channel's fade toward 1 over 0.5 seconds.
		loopSrc.volume = Channels.VolumeForClip(loopClip, 0);
		loopClip.channel.FadeSingleSource(loopClip, loopSrc, 0.5f, 1f);

		speedEffect.enabled = true;
		speedEffect.renderer.enabled = true;

		GameObject go = GameObject.FindWithTag("CameraSystem");
		CameraShaker shaker = go.GetComponent<CameraShaker>();

		// Shakes every 0.2 seconds until FlyInImpl stops this coroutine by name.
		while (true)
		{
			shaker.Shake(0.01f, 1, 0.2f);
			yield return new WaitForSeconds(0.2f);
		}
	}

	IEnumerator MoveUp()
	{
		Vector3 from = transform.position;
		// Three quarters of the way from the start to the target: from (0,0,0) and target (0,40,0)
		// gives (0,30,0).
		Vector3 to = Vector3.Lerp(from, target.position, 0.75f);

		Timer t = new Timer(upDuration);

		while (t)
		{
			transform.position = Vector3.Lerp(from, to, t.progress);
			yield return null;
		}

	}

	/// <summary>
	/// The original colour is restored after the trail is disabled, so the next FadeInTrail reads
	/// the full colour as its target.
	/// </summary>
	IEnumerator FadeOutTrail(TrailRenderer trail)
	{
		Color from = trail.material.GetColor();
		Color to = from;
		to.a = 0;

		Timer t = new Timer(0.5f);

		while (t)
		{
			trail.material.SetColor(Color.Lerp(from, to, t.progress));
			yield return null;
		}

		trail.enabled = false;
		trail.material.SetColor(from);
	}

	/// <summary>
	/// The trail is enabled first so that it shows while its alpha rises from zero to the
	/// material's current colour.
	/// </summary>
	IEnumerator FadeInTrail(TrailRenderer trail)
	{
		trail.enabled = true;

		Color to = trail.material.GetColor();
		Color from = to;
		from.a = 0;

		Timer t = new Timer(0.5f);

		while (t)
		{
			trail.material.SetColor(Color.Lerp(from, to, t.progress));
			yield return null;
		}

		trail.material.SetColor(to);
	}

	void FlyIn()
	{
		StartCoroutine("FlyInImpl");
	}

	IEnumerator FlyInImpl()
	{
		StopCoroutine("Shake");

		if (loopSrc)
		{
			loopClip.CleanUp(loopSrc);
		}

		if (speedEffect)
		{
			speedEffect.enabled = false;
			speedEffect.renderer.enabled = false;
		}

		character.animation.CrossFade("jumpscene_loop");

		// The landing starts 20 units straight below the target and rises onto it over inDuration,
		// already turned to the target's rotation.
		Vector3 from = target.position - Vector3.up * 20;
		Vector3 to = target.position;

		Timer t = new Timer(inDuration);

		transform.rotation = target.rotation;

		while (t)
		{
			transform.position = Vector3.Lerp(from, to, t.progress);
			yield return null;
		}

		// Snaps to the exact target, since the last step inside the loop may stop short of it.
		transform.position = to;

		character.animation["jumpscene_end"].normalizedTime = 0;
		character.animation.CrossFade("jumpscene_end");

		foreach (var trail in trails)
		{
			StartCoroutine("FadeOutTrail", trail);
		}

		ManagedAudio.GetClip(flightStart).PlayOnce(transform.position);

		while (character.animation["jumpscene_end"].normalizedTime < 1)
		{
			yield return null;
		}

		// These run only after the end animation completes: the ring emitter stops, the camera
		// control gets HardCut(null), the end animation blends out, and the actions blocked by
		// PreventAll in FlyUpImpl are allowed again.
		ringEffect.emit = false;

		if (ctrl)
		{
			ctrl.HardCut(null);
		}

		character.animation.Blend("jumpscene_end", 0);
		character.meta.AllowAll();

	}

}
