/*
 * Drives the ArmEffect size animations for each arm. The charge methods restart SizeGrow on every
 * effect of that side, and the spawn methods restart SizeShrink.
 */
using UnityEngine;

public class ArmCharger : MonoBehaviour
{
	public ArmEffect[] effectsOnLeftArm;
	public ArmEffect[] effectsOnRightArm;
	
	void ChargeConstructLeft()
	{
		if(enabled)
			foreach(ArmEffect e in effectsOnLeftArm)
			{
				// Stopping every coroutine first keeps a running shrink and the new grow from both
				// setting the size each frame.
				e.StopAllCoroutines();
				e.StartCoroutine("SizeGrow");
			}
	}
	
	void ChargeConstructRight()
	{
		foreach(ArmEffect e in effectsOnRightArm)
		{
			e.StopAllCoroutines();
			e.StartCoroutine("SizeGrow");
		}
	}
	
	void SpawnConstructLeft()
	{
		foreach(ArmEffect e in effectsOnLeftArm)
		{
			e.StopAllCoroutines();
			e.StartCoroutine("SizeShrink");
		}
	}
	
	void SpawnConstructRight()
	{
		foreach(ArmEffect e in effectsOnRightArm)
		{
			e.StopAllCoroutines();
			e.StartCoroutine("SizeShrink");
		}
	}
}
