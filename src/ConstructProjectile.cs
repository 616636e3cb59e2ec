using UnityEngine;
using System.Collections;

/// <summary>
/// Construct that consists of a single moving object that destroys itself after a time has passed or it is too far away from the spawn point
/// </summary>
public class ConstructProjectile : Construct {
	public float range = 100.0f;
	public float life = 15.0f;
	protected Vector3 startPosition;
	
	/// <summary>
	/// Projectiles are lethal from the first frame, before StartUsing sets it again.
	/// </summary>
	private void Start() {
		SetLethal();
	}
	
	protected override IEnumerator OnSelect () {
		InitProjectile();
		startPosition = trans.position;
		StartCoroutine("CleanUp");
		StartUsing();
		yield break;
	}
	
	/// <summary>
	/// Squared distances are compared to avoid a square root; range 100 means 10000.
	/// </summary>
	protected bool inRange {
		get {
			return Vector3.SqrMagnitude(trans.position - startPosition) < (range*range);
		}
	}
	
	/// <summary>
	/// Ends the projectile when life runs out or it leaves range, whichever comes first.
	/// </summary>
	protected IEnumerator CleanUp() {
		Timer timer = new Timer(life);
		while(timer && inRange) {
			yield return null;
		}
		StopUsing();
		Deselect();
	}
	
	protected virtual void InitProjectile() {
	}
	
	public virtual void Release() {
	}
}
