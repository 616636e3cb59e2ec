/*
 * Bolt that flies straight along its forward at speed units per second, harms the other side's
 * character on contact and deselects itself on any trigger contact.
 */
using UnityEngine;

public class CrossbowArrow : ConstructProjectile {
	public float speed = 15.0f;
	
	private void Update(){
		trans.position += trans.forward * speed * Time.deltaTime;
	}
	
	void OnTriggerEnter(Collider other){
		GameObject whatWeTouched = other.gameObject;
		if(whatWeTouched.tag == "Player" || whatWeTouched.tag == "Opponent"){
			if(whatWeTouched.tag != owner.tag){
				CharacterCombatController ourTarget = whatWeTouched.GetComponent<CharacterCombatController>();
				if(ourTarget != null){		
					Harm(ourTarget);
				}
			}
		}
		
		Deselect();
	}
}
