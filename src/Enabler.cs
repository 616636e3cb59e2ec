/*
 * Forwards its own OnEnable and OnDisable to every registered callback object, in the order they
 * were registered; entries are never removed.
 */
using System.Collections.Generic;
using UnityEngine;

public class Enabler : MonoBehaviour
{
	
	List<EnableCallbacks> calls = new List<EnableCallbacks>();
	
	public void Add(EnableCallbacks mc)
	{
		calls.Add(mc);
	}
	
	void OnEnable()
	{
		foreach(EnableCallbacks c in calls)
		{
			c.OnEnable();
		}
	}
	
	void OnDisable()
	{
		foreach(EnableCallbacks c in calls)
		{
			c.OnDisable();
		}
	}
}
