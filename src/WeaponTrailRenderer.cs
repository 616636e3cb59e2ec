using System.Collections;
using System.Collections.Generic;

using UnityEngine;

/// <summary>
/// A trail behind a weapon: the line through the positions this object passed in the last
/// lifetime seconds. After StopTrail no points are added and the trail runs out.
/// </summary>
[RequireComponent(typeof(LineRenderer))]
public class WeaponTrailRenderer : MonoBehaviour
{
	public float lifetime = 0.2f;
	
	private LineRenderer line;
	private bool emitting = true;
	private List<Vector3> points = new List<Vector3>();
	private List<float> times = new List<float>();
	
	void Awake()
	{
		line = GetComponent<LineRenderer>();
		line.useWorldSpace = true;
	}
	
	void LateUpdate()
	{
		if(emitting)
		{
			points.Add(transform.position);
			times.Add(Time.time);
		}
		
		// Points are kept oldest first, so the expired ones are at the front.
		while(times.Count > 0 && Time.time - times[0] > lifetime)
		{
			points.RemoveAt(0);
			times.RemoveAt(0);
		}
		
		line.SetVertexCount(points.Count);
		for(int i = 0; i < points.Count; i++)
		{
			line.SetPosition(i, points[i]);
		}
	}
	
	public void StopTrail()
	{
		emitting = false;
	}
	
	/// <summary>
	/// Ends once the last point of the trail has expired.
	/// </summary>
	public Coroutine WaitUntilClear()
	{
		return StartCoroutine(WaitForEmpty());
	}
	
	IEnumerator WaitForEmpty()
	{
		while(points.Count > 0)
		{
			yield return null;
		}
	}
}
