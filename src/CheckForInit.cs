using UnityEngine;
using System.Collections;

/// <summary>
/// Checks if it was launched from the _Init level, and loads it if it wasn't.
/// </summary>
public class CheckForInit : Initializer
{
	bool _finished;
	public override bool finished { get { return _finished; } }
	
	/// <summary>
	/// If no object tagged _Init exists, the _Init scene is loaded additively; finishing waits one
	/// frame.
	/// </summary>
	public override IEnumerator Initialize()
	{
		GameObject init = GameObject.FindWithTag("_Init");
		if(init == null)
			Application.LoadLevelAdditive("_Init");
		
		yield return null;
		_finished = true;
	}
}
