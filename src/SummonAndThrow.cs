/*
 * Selecting this power gathers the tagged spawners and throwables. Each use then picks a
 * projectile by distance to the enemy and the owner's Rage settings, either summoning an existing
 * throwable or spawning a new one. OnStartUsing scales the object's timings and the usage
 * animation by rage and starts sounds and effects. HoldProjectile, RewindToHold and
 * ThrowProjectile then freeze, loop and release the animation around the held object. OnSelect
 * must run before any use, because it fills every list and cached transform the other methods
 * read.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using ThrownObjectType = ThrownObject.ThrownObjectType;

public class SummonAndThrow : PowerBlast {
	public bool baseSelectionOnRange = true;
	public ThrownObjectType throwObjectsOfType;
	protected float holdProjectileTime = 1.0f;
	protected float projectileSpeed = -1f;
	public float lightProjectileRange = 4f;
	/// <summary>
	/// These squared ranges are set in OnSelect, so GetProjectile can compare squared distances
	/// without taking a square root.
	/// </summary>
	private float lightProjSqr;
	public float mediumProjectileRange = 7f;
	private float mediumProjSqr;
	public float heavyProjectileRange = 15f;
	private float origAnimationSpeed;
	public TargetLocator.Location holdLocation = TargetLocator.Location.above;
	
	public GameObject summonEffect;
	public GameObject dischargeEffect;
	public GameObject telekinesisEffect;
	
	protected string summonSoundID = "hammond_summon";
	protected string throwSoundID = "hammond_throw";
	
	/// <summary>
	/// The current summon effect follows trans; RemoveSummon fades or destroys it before a new one
	/// is made.
	/// </summary>
	protected GameObject summon;

	protected List<ThrownObject> lightProjectiles;
	protected List<ThrownObject> mediumProjectiles;
	protected List<ThrownObject> heavyProjectiles;
	protected List<ThrownObject> allProjectiles;
	
	/// <summary>
	/// Maps each type to its summonable objects. The four keys cover three lists, and SummonObject
	/// keeps them in step with allProjectiles.
	/// </summary>
	protected Dictionary<ThrownObjectType,List<ThrownObject>> range2Projectile;
	
	protected AnimationState state;
	
	protected List<ObjectSpawner> spawners;
	protected List<ObjectSpawner> lightSpawners;
	protected List<ObjectSpawner> mediumSpawners;
	protected List<ObjectSpawner> heavySpawners;
	/// <summary>
	/// The object being summoned or held; it is cleared once thrown or interrupted, and OnInterrupt
	/// and HoldProjectileImpl test it.
	/// </summary>
	protected ThrownObject currentObject;
	protected Transform ownerTrans;
	protected Transform opponentTrans;
	
	/// <summary>
	/// holding stops HoldProjectile from starting twice within one use; loop lets RewindToHold jump
	/// back while the hold lasts.
	/// </summary>
	bool holding;
	bool loop;
	
	protected Rage rage;
	
	protected override IEnumerator OnSelect () {
		rage = owner.GetComponent<Rage>();
		
		spawners = new List<ObjectSpawner>();
		lightSpawners = new List<ObjectSpawner>();
		mediumSpawners = new List<ObjectSpawner>();
		heavySpawners = new List<ObjectSpawner>();
		
		// grab all ObjectSpawners in scene
		GameObject[] gos = GameObject.FindGameObjectsWithTag("ObjectSpawner");
		foreach (GameObject go in gos) {
			var spawner = go.GetComponent<ObjectSpawner>();
			spawners.Add(spawner);
			
			// A spawner offering several types is listed under each of them; rangeDependent
			// entries go into no category list.
			foreach (ThrownObjectType type in spawner.objectTypes) {
				switch (type) {
				case ThrownObjectType.light:	lightSpawners.Add(spawner);	break;
				case ThrownObjectType.medium:	mediumSpawners.Add(spawner);	break;
				case ThrownObjectType.heavy:	heavySpawners.Add(spawner);	break;
				}
			}
		}
		
		ownerTrans = owner.transform;
		// The owner must carry a Character whose enemy is set; both transforms feed the distance
		// test in GetProjectile.
		opponentTrans = owner.GetComponent<Character>().enemy.transform;
		// With the default ranges of 4 and 7, these become 16 and 49.
		lightProjSqr = lightProjectileRange * lightProjectileRange;
		mediumProjSqr = mediumProjectileRange * mediumProjectileRange;
		
		lightProjectiles = new List<ThrownObject>();
		mediumProjectiles = new List<ThrownObject>();
		heavyProjectiles = new List<ThrownObject>();
		allProjectiles = new List<ThrownObject>();
		
		range2Projectile = new Dictionary<ThrownObjectType, List<ThrownObject>>();
		range2Projectile.Add(ThrownObjectType.light,	lightProjectiles);
		range2Projectile.Add(ThrownObjectType.medium,	mediumProjectiles);
		range2Projectile.Add(ThrownObjectType.heavy,	heavyProjectiles);
		range2Projectile.Add(ThrownObjectType.rangeDependent,	mediumProjectiles);
		
		var projs = GameObject.FindGameObjectsWithTag("Throwable");
		foreach (GameObject go in projs) {
			// Every "Throwable" must carry a ThrownObject; a rangeDependent one counts as medium.
			ThrownObject to = go.GetComponentInChildren<ThrownObject>();
			range2Projectile[to.objectType].Add(to);
			allProjectiles.Add(to);
		}
		
		yield break;
	}
	
	protected override void OnInterrupt () {
		if (currentObject) {
			// placed back by timer if not triggered
			currentObject.Interrupt(true);
			// HoldProjectile started this coroutine by name, so the string form is needed to stop
			// it; that coroutine normally restores the animation speed, so the speed is restored
			// here instead.
			StopCoroutine("HoldProjectileImpl");
			currentUsageAnimation.speed = origAnimationSpeed;
			currentObject = null;
		}

		RemoveSummon();
	}
	
	protected override IEnumerator OnDeselect () {
		
		if (currentUsageAnimation != null) {
			currentUsageAnimation.speed = origAnimationSpeed;
		}
		RemoveSummon();

		yield break;
	}
	
	protected override IEnumerator OnStartUsing () {
		// Saved before any rage scaling, so every exit path restores the unscaled speed.
		origAnimationSpeed = currentUsageAnimation.speed;
		
		holding = false;
		loop = true;
		
		currentObject = GetProjectile();
		// With no projectile available, the use ends without effects and without scaling the
		// animation.
		if (currentObject == null) yield break;
		
		// Higher rage shortens move-in and hold and speeds up the animation by the same factor.
		// For example, rage 2 turns a 1s hold into 0.5s and doubles animation speed. Impact
		// multiplies the hit force.
		currentObject.holdProjectileTime /= rage.rage;
		currentObject.moveInTime /= rage.rage;
		currentObject.hitForce *= rage.impact;
		currentUsageAnimation.speed *= rage.rage;
		
		currentObject.Select(owner, ignoredColliders, spawnBone);
		
		// match sounds with animation 
		var desiredLength = currentObject.moveInTime + currentObject.holdProjectileTime;

		ManagedClip summonClip = ManagedAudio.GetClip(summonSoundID);
		if (summonClip != null) {
			AudioSource src = summonClip.PlayOnce(gameObject);
			// The pitch stretches the summon clip to the move-in plus hold time: a 2s clip with a
			// 1s desired length plays at pitch 2.
			src.pitch = summonClip.clip.length / desiredLength;
		}
		
		GameObject telekinesis = (GameObject) Instantiate(telekinesisEffect, currentObject.transform.position, currentObject.transform.rotation);
		// EffectOffset's Start runs after the parent is assigned below, so it finds the parent
		// instead of disabling itself.
		telekinesis.AddComponent<EffectOffset>();
		telekinesis.transform.parent = currentObject.transform;
		telekinesis.AddComponent<ParticleEffectCleaner>();

		// Only one summon effect exists at a time, because the old one is removed before the new
		// one is created.
		RemoveSummon();
		
		summon = (GameObject) Instantiate(summonEffect, trans.position, trans.rotation);
		var follow = summon.AddComponent<FollowBone>();
		follow.bone = trans;
	}
	
	
	
	protected virtual ThrownObject GetProjectile () {
		float dist2 = Vector3.SqrMagnitude(ownerTrans.position - opponentTrans.position);
		var lightType	= ThrownObjectType.light;
		var medType 	= ThrownObjectType.medium;
		var heavyType	= ThrownObjectType.heavy;
		
		ThrownObject obj = null;
		
		// throwObjectsOfType survives only when rage asks for rangeDependent and range selection
		// is off.
		var desiredType = throwObjectsOfType;
		if (rage.objectType == ThrownObjectType.rangeDependent) {
		  	if (baseSelectionOnRange) {
				// general distance calculation
				desiredType = heavyType;
				// Example: distance 5 gives 25, which is not under 16 but is under 49, so medium;
				// distance 8 gives 64, so heavy.
				if (dist2 < lightProjSqr) {
					desiredType = lightType;
				} else if (dist2 < mediumProjSqr) {
					desiredType = medType;
				}
			}
		} else {
			desiredType = rage.objectType;
		}

		// With nothing left to summon, only spawning is tried.
		if (allProjectiles.Count == 0) {
			return SpawnObject (desiredType);
		}

		var chanceToSummon = 0.5f;

		// Summoning and spawning each fall back to the other, so the result is null only when both
		// fail.
		if (Random.value <= chanceToSummon) {
			// random chance to summon instead of spawning, if no object can be summoned, we spawn
			obj = SummonObject (desiredType);
			if (obj == null) {
				obj = SpawnObject (desiredType);
			}
		} else {
			// object spawning policy here, if no object is available we move on to summoning
			obj = SpawnObject(desiredType);
			if (obj == null) {
				obj = SummonObject (desiredType);
			}
		}

		return obj;
	}
	
	private ThrownObject SpawnObject (ThrownObjectType rangeType) {
		List<ObjectSpawner> availableSpawners = spawners;
		// rangeDependent matches no case and keeps the full spawner list. An empty category also
		// falls back to all spawners, while the requested type is still passed on to the spawner.
		switch (rangeType) {
		case ThrownObjectType.light:	availableSpawners = lightSpawners;	break;
		case ThrownObjectType.medium:	availableSpawners = mediumSpawners;	break;
		case ThrownObjectType.heavy:	availableSpawners = heavySpawners;	break;
		}
		
		if (availableSpawners.Count == 0) {
			availableSpawners = spawners;
		}
		
		ObjectSpawner spawner = GetSpawnerInView(availableSpawners);
		// Null comes back only for an empty spawner list, because GetSpawnerInView otherwise
		// returns the closest spawner.
		if (spawner == null) return null;
		GameObject obj = spawner.SpawnObject(rangeType);
		return obj.GetComponentInChildren<ThrownObject>();
	}
	
	private ObjectSpawner GetSpawnerInView (List<ObjectSpawner> spawners) {
		Camera cam = Camera.main;
		
		List<ObjectSpawner> inView = new List<ObjectSpawner>();
		
		ObjectSpawner closest = null;
		float minDist = Mathf.Infinity;
		foreach (ObjectSpawner spawner in spawners) {
			// viewport position relative to the screen center
			Vector3 v = cam.WorldToViewportPoint(spawner.transform.position) 
				+ new Vector3(-0.5f, -0.5f, 0f);
			
			// dist is the sum of the absolute offsets from the centre. For example, viewport (0.9,
			// 0.3) gives offsets 0.4 and 0.2, which is in view with dist 0.6.
			float dist = 0f;
			
			float distX = Mathf.Abs(v.x);
			float distY = Mathf.Abs(v.y);
			
			// The vertical bound of 0.7 reaches past the screen edges at 0.5, so spawners slightly
			// above or below the screen still count as visible.
			if (distX < 0.5f && distY < 0.7f) {
				inView.Add(spawner);
			}
			
			dist += distX;
			dist += distY;
			
			if (dist < minDist) {
				minDist = dist;
				closest = spawner;
			}
		}
		
		// A random visible spawner is preferred; otherwise the one nearest the screen centre is
		// used.
		if (inView.Count > 0) {
			return Utils.PickRandom(inView);
		}
		return closest;
	}
	
	
	
	
	private ThrownObject SummonObject (ThrownObjectType rangeType) {
		if (allProjectiles.Count == 0) return null;

		// Fallback when the wanted list is empty: light tries medium then heavy; medium tries
		// light then heavy; heavy or rangeDependent tries heavy, medium, then light.
		var lightType	= ThrownObjectType.light;
		var medType 	= ThrownObjectType.medium;
		var heavyType	= ThrownObjectType.heavy;
		
		// select based on desired range
		if (rangeType == lightType) {
			if (range2Projectile[lightType].Count == 0) {
				if (range2Projectile[medType].Count > 0) {
					rangeType = medType;
				} else if (range2Projectile[heavyType].Count > 0) {
					rangeType = heavyType;
				} // this should never be optimal, shouldn't happen
			}
		} else if (rangeType == medType) {
			if (range2Projectile[medType].Count == 0) {
				if (range2Projectile[lightType].Count > 0) {
					rangeType = lightType;
				} else if (range2Projectile[heavyType].Count > 0) {
					rangeType = heavyType;
				} // this should never be optimal, shouldn't happen
			}
		} else {
			if (range2Projectile[heavyType].Count > 0) {
				rangeType = heavyType;
			} else if (range2Projectile[medType].Count > 0) {
				rangeType = medType;
			} else if (range2Projectile[lightType].Count > 0) {
				rangeType = lightType;
			}
		}
		
		var projs = range2Projectile[rangeType];
		var proj = Utils.PickRandom(projs);
		
		// Removing the object from both lists keeps it from being summoned again on a later use.
		projs.Remove(proj);
		allProjectiles.Remove(proj);
		
		return proj;
	}
	
	
	
	
	private void HoldProjectile () {
		// Runs at most once per use, because holding is reset only in OnStartUsing.
		if (holding) return;
		
		holding = true;
		loop = true;
		StartCoroutine("HoldProjectileImpl");
		// The animation position at the hold point is the spot RewindToHold jumps back to.
		loopStart = currentUsageAnimation.normalizedTime;
	}
	
	private float loopStart;

	private void RewindToHold () {
		// Once the hold ends, rewinding stops so the animation runs on to the throw.
		if (!loop) return;
		
		currentUsageAnimation.normalizedTime = loopStart;
	}
	
	private IEnumerator HoldProjectileImpl () {
		var currSpeed = currentUsageAnimation.speed;
		
		// The speed is set near zero to freeze the animation during move-in and hold; currSpeed
		// keeps the rage-scaled value for restoring.
		currentUsageAnimation.speed = 0.00001f;
		
		if (currentObject == null) {
			currentUsageAnimation.speed = origAnimationSpeed;
			loop = false;
			yield break;
		}
		
		// Waits until the object is in position, then for its hold time if it still exists; only
		// after that does the animation resume and looping end.
		yield return currentObject.WaitUntilInPosition();

		if (currentObject != null) {
			yield return new WaitForSeconds(currentObject.holdProjectileTime);
		}

		currentUsageAnimation.speed = currSpeed;
		loop = false;
	}
	
	private void ThrowProjectile () {
		if (currentObject == null) return;
		
		// The attack is registered with rage before the throw.
		rage.RegisterAttack();
		
		RemoveSummon();
		Instantiate(dischargeEffect, trans.position, trans.rotation);
		currentObject.Throw();

		var src = ManagedAudio.GetClip(throwSoundID).PlayOnce(gameObject);
		src.pitch = Random.Range(0.8f, 1.3f);
		// Cleared so OnInterrupt no longer interrupts or resets anything for an object already
		// thrown.
		currentObject = null;
	}
	
	protected override IEnumerator OnStopUsing () {
		currentUsageAnimation.speed = origAnimationSpeed;
		yield break;
	}
	
	private void RemoveSummon () {
		if (summon != null) {
			// A summon carrying a ParticleEffectCleaner fades out over 0.5s and then destroys
			// itself; any other summon is destroyed at once.
			ParticleEffectCleaner cleaner = summon.GetComponent<ParticleEffectCleaner>();
			if (cleaner != null) {
				cleaner.CleanUp();
			} else {
				Utils.SafeDestroy (summon);
			}
		}
	}
	
	private void DrawCircle (Vector3 center, float radius) {
		int numPoints = 24;
		
		// A 360/24 = 15 degree step around the y axis traces a horizontal circle in 24 segments.
		Quaternion rot = Quaternion.Euler(0f, 360f/numPoints, 0f);
		
		Vector3 p1 = center + radius * Vector3.right;
		Vector3 p2 = center + rot * (p1 - center);
		
		for (int i = 0; i < numPoints; i++) {
			Gizmos.DrawLine(p1, p2);
			p1 = p2;
			p2 = center + rot * (p2 - center);
		}
	}
}
