/*
 * Chain projectile that grows in and rides the spawn bone until Release. It then targets the
 * enemy's chest, becomes a gravity-driven rigidbody and keeps facing along its velocity. On
 * touching the other side's character it spawns one attachment at the neck, using the flying
 * prefab when the round's float mode is flying. The projectile deselects itself on any trigger
 * contact.
 */
using UnityEngine;
using System.Collections;

public class ChainProjectile : PowerBlastProjectile {
	public GameObject attachedObjectPrefab;
	public GameObject attachedObjectPrefabFlying;
	
	Vector3 origScale;
	Vector3 toOpponent;
	Vector3 direction;
	
	Rigidbody rb;
	protected bool launched = false;
	bool spawnedAttachment = false;
	
	protected override void InitProjectile(){
		// If no flying prefab is set, the normal prefab is used for it.
		if(!attachedObjectPrefabFlying){
			attachedObjectPrefabFlying = attachedObjectPrefab;
		}
		
		rb = rigidbody;
		origScale = trans.localScale;
		
		StartCoroutine("TweenIn");
		StartCoroutine("FollowBone");
	}
	
	public override void Release(){
		// Setting launched ends FollowBone on its next step, so physics takes over the position.
		launched = true;
		
		GameObject enemy = owner.tag == "Player" 
		? GameObject.FindGameObjectWithTag("Opponent")
		: GameObject.FindGameObjectWithTag("Player");
		
		TargetLocator locator = enemy.GetComponent<TargetLocator>();
		opponentTrans = locator.GetTarget(TargetLocator.Location.chest);
		Launch();
		StartCoroutine("Align");
	}
	
	void Launch(){
		rb.useGravity = true;
		rb.isKinematic = false;
		toOpponent = opponentTrans.position - trans.position;

		float distToOpponent = toOpponent.magnitude;
		float flightTime = distToOpponent / speed;

		// Raises the aim point by 7 times the squared flight time to make up for the gravity arc;
		// for example, 10 units at speed 10 is a one second flight and aims 7 units above the
		// chest.
		float upwards = (flightTime * flightTime) * 7.0f; 
		
		Vector3 hitVector = opponentTrans.position + new Vector3(0.0f, upwards, 0.0f);
		direction = hitVector - trans.position;
		rb.velocity = direction.normalized * speed;
	}
	
	IEnumerator Align(){		
		while(true){
			Vector3 velocityDir = rb.velocity.normalized;
			// Skips frames with zero velocity, whose normalized vector cannot give a facing.
			if(velocityDir.magnitude > 0.0f){
				trans.forward = velocityDir;
			}
			yield return null;
		}
	}

	IEnumerator TweenIn(){
		trans.localScale = new Vector3(0.1f, 0.1f, 0.1f);
		Vector3 src = trans.localScale;
		Vector3 trg = origScale;

		Timer timer = new Timer(0.5f);
		while(timer){
			trans.localScale = Vector3.Lerp(src, trg, timer.progress);
			yield return null;
		}
		trans.localScale = origScale;
	}
	
	IEnumerator FollowBone(){
		while(!launched){
			trans.position = spawnBone.position;
			trans.rotation = spawnBone.rotation;
			yield return null;
		}
	}
	
	void OnTriggerEnter(Collider c){
		if(c.tag == "Player" || c.tag == "Opponent"){
			if(c.tag != owner.tag){
				if(!spawnedAttachment){
					Transform victim = Utils.GetComponentInParents<Character>(c.transform).transform;
					Transform specialJoint = c.gameObject.GetComponentInChildren<TargetLocator>().neck;
					RoundSettings settings = GameObject.FindWithTag("RoundSettings").GetComponent<RoundSettings>();

					GameObject prefab = attachedObjectPrefab;
					if(settings.currentRoundSettings.floatMode == FloatMode.Mode.flying){
						prefab = attachedObjectPrefabFlying;
					}
					
					
					GameObject obj = (GameObject)Instantiate(prefab, spawnBone.position, spawnBone.rotation);
					Construct construct = obj.GetComponent<Construct>();
					// Only a chain attachment gets the victim's forward as its ray direction, and
					// it is set before Select.
					if(construct is ChainAttachment){
						((ChainAttachment)construct).rayDirection = victim.forward;
					}
					construct.Select(owner, ignoredColliders, specialJoint);

					spawnedAttachment = true;
				}
			}
		}
		// This runs for any trigger contact, not only enemy contact.
		Deselect();
	}
}
