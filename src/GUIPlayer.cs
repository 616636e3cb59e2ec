/*
 * Start does nothing but wait for LevelInitialization.WaitUntilReady.
 */
using UnityEngine;
using System.Collections;

public class GUIPlayer : RectangularBehaviour {

	public Texture2D imageNotFoundTexture;

	IEnumerator Start()
	{
		yield return LevelInitialization.WaitUntilReady();
	}
}
