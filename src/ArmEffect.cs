/*
 * Animates a particle emitter's size between minSize and maxSize. SetSize keeps the emitter's own
 * min-to-max proportion and records currentSize, so each grow or shrink eases from wherever the
 * last one stopped.
 */
using UnityEngine;
using System.Collections;

public class ArmEffect : MonoBehaviour
{
	public ParticleEmitter emitter;
	public float minSize = 0.2f;
	public float maxSize = 0.75f;
	
	float minRatio;
	
	void Awake()
	{
		// Example: an emitter with sizes 0.1 and 0.5 gives a ratio of 0.2, so SetSize(0.75) later
		// sets them to 0.15 and 0.75.
		minRatio = emitter.minSize / emitter.maxSize;
		SetSize(minSize);
	}
	
	void SetSize(float to)
	{
		emitter.maxSize = to;
		emitter.minSize = to*minRatio;		
		
		currentSize = to;
	}
	
	public void Grow()
	{
		StopCoroutine("SizeGrow");
		StartCoroutine("SizeGrow");
	}
	
	public void Shrink()
	{
		StopCoroutine("SizeShrink");
		StartCoroutine("SizeShrink");
	}
	
	float currentSize;
	
	public IEnumerator SizeGrow()
	{
		float from = currentSize;
		float to = maxSize;
		
		Timer t = new Timer(0.3f);
		while(t)
		{
			// Squaring the progress eases in, starting slowly and speeding up toward the target.
			float size = Mathf.Lerp(from, to, t.progress * t.progress);
			SetSize(size);
			yield return null;		
		}
		SetSize(maxSize);
	}
	
	public IEnumerator SizeShrink()
	{
		float from = currentSize;
		float to = minSize;		
		
		Timer t = new Timer(0.3f);
		while(t)
		{
			SetSize(Mathf.Lerp(from, to, t.progress * t.progress));
			yield return null;
		}
		SetSize(minSize);
	}
}
