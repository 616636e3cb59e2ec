using UnityEngine;
using System.Collections;

/// <summary>
/// Runs coroutines for static and plain classes on a hidden host that survives scene loads.
/// </summary>
public static class Coroutines
{
	class Host : MonoBehaviour
	{
	}
	
	static Host host;
	
	/// <summary>
	/// The host object is made on first use, and again if it was destroyed.
	/// </summary>
	public static Coroutine Run(IEnumerator routine)
	{
		if (host == null)
		{
			GameObject go = new GameObject("Coroutines");
			Object.DontDestroyOnLoad(go);
			host = go.AddComponent<Host>();
		}
		return host.StartCoroutine(routine);
	}
}
