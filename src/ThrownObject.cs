/*
 * Thrown projectile that moves from its spawn point to a hold point on the owner, bobs there until
 * Throw, then flies at the opponent. Init makes it non-lethal and kinematic, puts it on the thrown
 * layer, picks a target and a random spin, and fades it in. The first collision after it reaches
 * position harms any combat controller it hits, plays a pitched impact sound, stops enemy
 * collisions and fades it out before deselecting. An interrupt drops it under gravity instead.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ThrownObject:ConstructProjectile{

	public enum ThrownObjectType{light,medium,heavy,rangeDependent}
	public ThrownObjectType objectType;

	public Material fadeMaterial;
	
	Vector3 _rotationSpeed;
	public float minRotationSpeed=40f;
	public float maxRotationSpeed=120f;


	public string _="";//spacing

	string moveToLayer="ThrownProjectile";

	Vector3 toOpponent;

	protected Transform holdPosition;
	public TargetLocator.Location holdLocation=TargetLocator.Location.above;
	public float holdProjectileTime=0.5f;
	public float hitForce=1f;

	public float moveInTime=1f;
	public float speed=10f;
	protected bool inPosition;
	protected bool _homing=true;
	protected bool _hasHarmed;
	protected bool _wasThrown;

	/// <summary>
	/// Pitch range for each object type, filled in InitProjectile; OnImpact looks it up, so
	/// InitProjectile must have run before then.
	/// </summary>
	Dictionary<ThrownObjectType, Vector2> pitchRanges=new Dictionary<ThrownObjectType, Vector2>();

	//for fade
	Renderer ren;

	protected Transform opponentTrans;

	/// <summary>
	/// Fallback impact sounds, used only when no impactSounds are set.
	/// </summary>
	string[] crashSounds=new string[]{"hammondobjectimpact0", "hammondobjectimpact1", "hammondobjectimpact2", "hammondobjectimpact3", "hammondobjectimpact4", "hammondobjectimpact5"};

	public bool isAvailable{
		get{
			return !_wasThrown;
		}
	}

	protected Rigidbody rb;
	protected Collider myCollider;

	protected override void InitProjectile(){
		SetNonLethal();


		pitchRanges.Add(ThrownObjectType.light, new Vector2(1.5f, 2f));
		pitchRanges.Add(ThrownObjectType.medium, new Vector2(0.9f, 1.3f));
		pitchRanges.Add(ThrownObjectType.heavy, new Vector2(0.7f, 1f));
		pitchRanges.Add(ThrownObjectType.rangeDependent, new Vector2(0.9f, 1.3f));

		if(impactSounds.Length==0){
			impactSounds=crashSounds;
		}

		gameObject.layer=LayerMask.NameToLayer(moveToLayer);

		ren=GetComponentInChildren<Renderer>();

		rb=GetComponentInChildren<Rigidbody>();
		// Held objects are kinematic and weightless, so only the coroutines move them.
		rb.useGravity=false;
		rb.isKinematic=true;

		myCollider=GetComponentInChildren<Collider>();

		GetRotationSpeed();
		

		GameObject opponent= (owner && owner.tag=="Player") ? GameObject.FindGameObjectWithTag("Opponent") : GameObject.FindGameObjectWithTag("Player");


		TargetLocator lctr=opponent.GetComponent<TargetLocator>();

		opponentTrans = (lctr==null) ? opponent.transform : lctr.chest;


		TargetLocator tl=owner.GetComponent<TargetLocator>();


	
		holdPosition=tl.GetTarget(holdLocation);

		//movement/rotation coroutine
		StartCoroutine("MoveToHoldPosition");
		StartCoroutine(FadeIn());
	}

	protected override void OnInterrupt(){
		StopCoroutine("MoveToHoldPosition");
		
		inPosition=true;
		SetLethal();
		myCollider.isTrigger=false;
		rb.isKinematic=false;
		rb.useGravity=true;
	}

	/// <summary>
	/// Picks a spin speed for each axis between min and max rotation speed; Update applies it each
	/// frame until the object has harmed.
	/// </summary>
	void GetRotationSpeed(){
		//random rotation
		float randomRotX=Random.Range(minRotationSpeed,maxRotationSpeed);
		randomRotX*=Mathf.Ceil(Random.Range(-1f,1f));
		
		float randomRotY=Random.Range(minRotationSpeed,maxRotationSpeed);
		randomRotY*=Mathf.Ceil(Random.Range(-1f,1f));
		
		float randomRotZ=Random.Range(minRotationSpeed,maxRotationSpeed);
		randomRotZ*=Mathf.Ceil(Random.Range(-1f,1f));

		_rotationSpeed=new Vector3(randomRotX,randomRotY,randomRotZ);
	}

	/// <summary>
	/// Returns a coroutine the owner can yield on until the object is in position or interrupted.
	/// </summary>
	public Coroutine WaitUntilInPosition(){
		return StartCoroutine("Wait");
	}
	IEnumerator Wait(){
		//wait while holdpos!=pos
		while(!inPosition && !interrupted){
			yield return null;
		}
	}

	void Update(){
		if(_hasHarmed){
			return;
		}
		
		trans.Rotate(trans.right, _rotationSpeed.x*Time.deltaTime);
		trans.Rotate(trans.up, _rotationSpeed.y*Time.deltaTime);
		trans.Rotate(trans.forward, _rotationSpeed.z*Time.deltaTime);

		// toOpponent is also the starting throw direction in MoveToTarget and the line drawn by
		// the gizmo.
		if(opponentTrans!=null){
			toOpponent=opponentTrans.position-trans.position;
		}
	}

	IEnumerator MoveToHoldPosition(){
		Timer timer=new Timer(moveInTime);
		Vector3 src=trans.position;

		Vector3 trg=holdPosition.position;

		while(timer && !interrupted){
			// The hold target is read again every frame so the object follows a moving owner, and
			// the easing slows it near the end.
			trg=holdPosition.position;
			trans.position=Vector3.Lerp(src, trg, EasingFunction.easeOut.Ease(timer.progress));
			yield return null;
		}
		
		if(!interrupted){
			//in position are we?
			trans.position=holdPosition.position;
			
			StartCoroutine("Bob");
			
			inPosition=true;
		}

	}

	IEnumerator Bob(){
		float phase=3f;
		Vector3 to=trans.position;
		while(!interrupted){
			// Eases toward a point that swings 0.25 above and below the arrival point; a phase of
			// 3 gives a period of about 2.1 seconds.
			trans.position=Vector3.Lerp(trans.position, to+Mathf.Sin(Time.time*phase)*.25f*Vector3.up, Time.deltaTime*10f);
			yield return null;
		}
	}

	//called from owner when throwing
	public void Throw(){
		// Stopping Bob first keeps it from pulling the object back toward its hold point during
		// flight.
		StopCoroutine("Bob");
		_wasThrown=true;
		
		SetLethal();
		myCollider.isTrigger=false;
		rb.isKinematic=false;
		
		StartCoroutine("MoveToTarget");
	}

	IEnumerator MoveToTarget(){
		float sqrDist=Vector3.SqrMagnitude(opponentTrans.position-trans.position);
		float stopHomingRange=1000;
		// The direction is recomputed only while the opponent is more than 1000 units away,
		// compared squared as 1,000,000; once it is that close, homing stays off and the direction
		// stays fixed.
		float stopHomingDist=stopHomingRange*stopHomingRange;
		Vector3 direction=toOpponent;
		while(!_hasHarmed && !interrupted){
			sqrDist=Vector3.SqrMagnitude(opponentTrans.position-trans.position);

			if(sqrDist>stopHomingDist && _homing){
				direction=opponentTrans.position-trans.position;
			}else{
				//remains constant from here on
				_homing=false;
			}
			// Vector3.Lerp clamps its factor to 1, so at any frame time of 0.01 seconds or more
			// the velocity is set straight to direction times speed.
			rb.velocity=Vector3.Lerp(rb.velocity, direction.normalized*speed, Time.deltaTime*100);
			yield return null;
		}
	}

	IEnumerator FadeOutAndDeselect(){

		yield return new WaitForSeconds(2f);

		// Renderer.material gives this renderer its own material instance, so the fade does not
		// change other objects that share the material.
		Material mat=ren.material;
		Color from=Utils.GetColor(mat);
		Color to=from;
		to.a=0f;

		Timer t=new Timer(fadeOutTime);
		while(t){
			Color newColor=Color.Lerp(from, to, t.progress);
			Utils.SetColor(mat, newColor);
			yield return null;
		}

		Utils.SetColor(mat, to);
		Deselect();
	}

	void SwapMaterial(){
		if(fadeMaterial==null){
			return;
		}
		ren.material=fadeMaterial;
	}

	void OnCollisionEnter(Collision col){
		// Collisions before the object reaches the hold point, and any after the first hit, are
		// ignored.
		if(!inPosition){
			return;
		}

		if(_hasHarmed){
			return;
		}

		rb.useGravity=true;

		_hasHarmed=true;


		DamageResult result=DamageResult.ignored;
		GameObject colliderRef=col.collider.gameObject;

		CharacterCombatController ccc=colliderRef.GetComponentInChildren<CharacterCombatController>();
		if(ccc){
			
			result=Harm(ccc, col.contacts[0].point, Quaternion.identity, false, hitForce);
		}

		BroadcastMessage("CleanUp", SendMessageOptions.DontRequireReceiver);
		OnImpact(result);
	}

	protected virtual void OnImpact(DamageResult result){	
		AudioSource aud=ManagedAudio.GetClip(Utils.PickRandom(impactSounds)).PlayOnce(gameObject);
		// rangeDependent sounds as medium.
		Vector2 pitchRange=pitchRanges[objectType];
		aud.pitch=Random.Range(pitchRange.x, pitchRange.y);

		// Ignoring the enemy's colliders stops the falling object from hitting the character
		// again.
		DisableCharacterCollision();
		
		SwapMaterial();
		StartCoroutine("FadeOutAndDeselect");
	}

	void DisableCharacterCollision(){
		GameObject enemy=owner.GetComponentInChildren<Character>().enemy;
		Collider[] colliders=enemy.GetComponentsInChildren<Collider>();
		foreach(Collider c in colliders){
			Physics.IgnoreCollision(c, myCollider);
		}
	}

	void OnDrawGizmos(){

		if(toOpponent==Vector3.zero){
			return;
		}

		Gizmos.color=Color.white;
		Gizmos.DrawLine(trans.position, trans.position+toOpponent);
	}
}
