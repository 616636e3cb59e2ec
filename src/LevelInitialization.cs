using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Starts every Initializer of the loaded scenes once and waits until all of them have finished.
/// </summary>
public static class LevelInitialization
{
	static List<Initializer> started = new List<Initializer>();
	
	/// <summary>
	/// Each Initialize runs on its own behaviour. Initializers that appear while waiting (a scene
	/// loaded additively) are started too. JavascriptInitializers start only once every other
	/// initializer found has finished, so ExternalSettings is ready when they read it.
	/// </summary>
	public static Coroutine WaitUntilReady()
	{
		return Coroutines.Run(Wait());
	}
	
	static IEnumerator Wait()
	{
		while (!StartAndCheck())
		{
			yield return null;
		}
	}
	
	/// <summary>
	/// Starts what may start now; true when every initializer found has finished.
	/// </summary>
	static bool StartAndCheck()
	{
		started.RemoveAll(i => i == null);
		
		Object[] found = Object.FindObjectsOfType(typeof(Initializer));
		
		bool othersFinished = true;
		foreach (Object o in found)
		{
			Initializer i = (Initializer)o;
			if (!(i is JavascriptInitializer))
			{
				Start(i);
				if (!i.finished)
					othersFinished = false;
			}
		}
		
		bool allFinished = othersFinished;
		foreach (Object o in found)
		{
			Initializer i = (Initializer)o;
			if (i is JavascriptInitializer)
			{
				if (othersFinished)
					Start(i);
				if (!started.Contains(i) || !i.finished)
					allFinished = false;
			}
		}
		return allFinished;
	}
	
	static void Start(Initializer i)
	{
		if (started.Contains(i))
			return;
		
		started.Add(i);
		i.StartCoroutine(i.Initialize());
	}
}
