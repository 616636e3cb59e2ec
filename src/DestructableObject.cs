/*
 * Gives an object health that Harm reduces. After each survived hit, a 0.05 s cooldown ignores
 * further damage. At zero health it unfreezes the ConstructAttachment on the same object, spawns
 * the optional destroyed prefab and deselects the attachment.
 */
using UnityEngine;
using System.Collections;

public class DestructableObject : MonoBehaviour {
	public float health = 100;
	protected bool alive = true;
	protected bool inCooldown = false;
	public GameObject destroyedPrefab;
	protected ConstructAttachment attachment;
	
	// Use this for initialization
	void Start () {
		attachment = gameObject.GetComponent<ConstructAttachment>();
		OnStart();
	}
	
	protected virtual void OnStart() {
		
	}

	public void Harm(float damage) {
		// Damage is also ignored once the object has died, so Die runs at most once.
		if(inCooldown || !alive)
			return;
		health = health - damage;
		if(health <= 0) {
			alive = false;
			attachment.Unfreeze();
			Die();
		}
		if(alive) {
			StartCoroutine("CoolDown");
		}
	}
	
	IEnumerator CoolDown() {
		inCooldown = true;
		yield return new WaitForSeconds(0.05f);
		inCooldown = false;
	}
	
	public virtual void Die() {
		if(destroyedPrefab) {
			Instantiate(destroyedPrefab, transform.position, transform.rotation);
		}
		attachment.Deselect();
	}
}
