/*
 * Short-lived effect object that moves at the constant velocity given to Initialize and destroys
 * itself after life seconds.
 */
using UnityEngine;
using System.Collections;

public class AlienGunDistortion : MonoBehaviour {
	public float life;
	Vector3 _velocity;
	Transform trans;
	
	public void Initialize(Vector3 velocity){
		_velocity = velocity;
	}
	
	void Start(){
		trans = transform;
		StartCoroutine("Die");
	}
	
	IEnumerator Die(){
		yield return new WaitForSeconds(life);
		Utils.SafeDestroy(gameObject);
	}
	
	void Update(){
		// Until Initialize runs, the velocity is zero and the object stays in place.
		trans.position += _velocity * Time.deltaTime;
	}
}
