/*
 * Abstract input source that reports button states by GameButton and a two-axis analog vector.
 */
using UnityEngine;

public abstract class InputProvider : MonoBehaviour
{
	public abstract bool GetButton(GameButton button);
	public abstract Vector2 GetAnalogInput();
}
