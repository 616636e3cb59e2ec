/*
 * Keeps a list of the game objects currently inside this trigger. Each object is added once on
 * enter and removed on exit.
 */
using UnityEngine;
using System.Collections.Generic;

public class ConstructTrigger : MonoBehaviour {
	protected List<GameObject> _insiders = new List<GameObject>();
	public List<GameObject> insiders {
		get {
			return _insiders;
		}
	}
	public bool hasInsiders {
		get {
			return _insiders.Count > 0;
		}
	}
	
	void OnTriggerEnter(Collider other) {
		GameObject o = other.gameObject;
		// The list is rebuilt if it was ever set to null.
		if(_insiders == null)
			_insiders = new List<GameObject>();
		if(!_insiders.Contains(o)) {
			_insiders.Add(o);
		}
	}
	
	void OnTriggerExit(Collider other) {
		GameObject o = other.gameObject;
		if(_insiders == null)
			_insiders = new List<GameObject>();
		if(_insiders.Contains(o)) {
			_insiders.Remove(o);
		}
	}
}
