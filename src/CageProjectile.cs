/*
 * Projectile that grows from almost nothing to its prefab scale over the time it should take to
 * reach the enemy. On first contact with the other side's character it attaches a construct there,
 * harms that character and starts using the construct.
 */
using UnityEngine;
using System.Collections;

public class CageProjectile : PowerBlastProjectile {
	public GameObject attachedObjectPrefab;
	bool spawned = false;
	
	protected override void InitProjectile(){
		base.InitProjectile();
		StartCoroutine("ScaleIn");
	}
	
	IEnumerator ScaleIn(){
		Vector3 oppoPos = owner.GetComponent<Character>().enemy.transform.position;
		float dist = Vector3.Distance(oppoPos, trans.position);
		// Estimated flight time at constant speed; for example, 12 units away at speed 6 gives a 2
		// second grow.
		float eta = dist / speed;
		
		Timer timer = new Timer(eta);
		
		Vector3 origScale = trans.localScale;
		trans.localScale = new Vector3(0.001f, 0.001f, 0.001f);
		Vector3 src = trans.localScale;
		Vector3 trg = origScale;
		
		while(timer){
			trans.localScale = Vector3.Lerp(src, trg, timer.progress);
			yield return null;
		}
		
		trans.localScale = origScale;
	}

	void OnTriggerEnter(Collider c){
		if(c.tag == "Player" || c.tag == "Opponent"){
			if(c.tag != owner.tag){
				// The spawned flag stops a second contact from attaching again, and the projectile
				// deselects itself on every enemy contact either way.
				if(!spawned){
					Transform trans = c.transform;
					GameObject obj = (GameObject)Instantiate(attachedObjectPrefab, trans.position, Quaternion.identity);
					Construct construct = obj.GetComponent<Construct>();
					construct.Select(owner, ignoredColliders, trans);

					CharacterCombatController ourTarget = c.GetComponent<CharacterCombatController>();
					if(ourTarget != null){		
						Harm(ourTarget);
					}
					
					construct.StartUsing();
					
					spawned = true;
				}
				Deselect();
			}
		}
	}
}
