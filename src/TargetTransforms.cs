/*
 * Maps names to transforms through an inspector list.
 */
using UnityEngine;
using System.Collections.Generic;

public class TargetTransforms : MonoBehaviour {
	[System.Serializable]
	public class TargetEntry {
		public string name;
		public Transform transform;
	}
	public List<TargetEntry> targets = new List<TargetEntry>();

	public Transform GetTargetTransform(string identifier) {
		// Linear search that returns the first entry whose name matches the identifier.
		TargetEntry result = targets.Find((TargetEntry te) => {
			return te.name == identifier;
		});
		return result.transform;
	}
}
