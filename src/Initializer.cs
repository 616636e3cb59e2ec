using UnityEngine;
using System.Collections;

/// <summary>
/// One step of level start-up. LevelInitialization starts Initialize once and waits until
/// finished reports true.
/// </summary>
public abstract class Initializer : MonoBehaviour
{
	public abstract bool finished { get; }
	
	/// <summary>
	/// From 0 to 1; by default 0 until finished.
	/// </summary>
	public virtual float progress
	{
		get { return finished ? 1 : 0; }
	}
	
	public abstract IEnumerator Initialize();
}
