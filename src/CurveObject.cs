using UnityEngine;

/// <summary>
/// A Bezier spline placed in the scene, shaped by four Transforms. The curve is built from their
/// positions in Awake and does not follow them afterwards.
/// </summary>
public class CurveObject : MonoBehaviour
{
	public Transform origin = null;
	public Transform controlPoint1 = null;
	public Transform controlPoint2 = null;
	public Transform destination = null;
	public float precision = 100;

	public Bezier curve = null;

	//------------------------------------------------------------------------
	void Awake()
	{
		curve = new Bezier(origin.position, controlPoint1.position, controlPoint2.position, destination.position, precision);
	}
}
