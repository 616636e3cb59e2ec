/*
 * Spawns a random prefab at this transform, preferring prefabs whose ThrownObject type matches the
 * request and falling back to all prefabs. It also plays an optional effect and a random sound
 * from spawnSounds. objectTypes lists the distinct types among the prefabs, for callers choosing
 * what to request.
 */
using UnityEngine;
using System.Collections.Generic;

public class ObjectSpawner : MonoBehaviour {

	public GameObject[] objectsToSpawn;
	private List<ThrownObject.ThrownObjectType> _objectTypes;

	/// <summary>
	/// Built on first read and then cached, so later changes to objectsToSpawn are not seen. Every
	/// prefab needs a ThrownObject.
	/// </summary>
	public List<ThrownObject.ThrownObjectType> objectTypes { get {
			if (_objectTypes == null)
			{
				_objectTypes = new List<ThrownObject.ThrownObjectType>();
				foreach(GameObject go in objectsToSpawn)
				{
					ThrownObject t = go.GetComponent<ThrownObject>();
					// Keeps types in first-seen order without duplicates.
					if (_objectTypes.Count == 0 || !_objectTypes.Contains(t.objectType))
						_objectTypes.Add(t.objectType);

				}
			}
			return _objectTypes;
	} }

	public GameObject spawnEffect;
	public string[] spawnSounds = new string[] {"hammond_debrisfromroof_1", "hammond_debrisfromroof_2"};

	public GameObject SpawnObject(ThrownObject.ThrownObjectType rangeType)
	{

		// List with objects of the same type
		List<GameObject> sameType = new List<GameObject>();

		foreach(GameObject go in objectsToSpawn)
		{
			ThrownObject.ThrownObjectType type = go.GetComponent<ThrownObject>().objectType;
			if (type == rangeType)
				sameType.Add(go);
		}
		
		// If the type is unknown, just add all the objects
		if (sameType.Count == 0)
		{
			foreach(GameObject go in objectsToSpawn)
				sameType.Add(go);
		}

		// The copy takes this spawner's position and rotation.
		GameObject instance = (GameObject)Object.Instantiate(Utils.PickRandom(sameType), transform.position, transform.rotation);
		
		if (spawnEffect != null)
			Object.Instantiate(spawnEffect, transform.position, Quaternion.identity);

		// The sound is placed at the point Utils.GetAverage gives for the spawner and the main
		// camera.
		Vector3 soundPos = Utils.GetAverage(transform.position, Camera.main.transform.position);
		ManagedAudio.GetClip(Utils.PickRandom(spawnSounds)).PlayOnce(soundPos);

		return instance;
	}
}
