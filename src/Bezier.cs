using UnityEngine;

/// <summary>
/// Cubic Bezier curve in 3D. Its arc length is measured along precision straight pieces between
/// evenly spaced parameter values.
/// </summary>
public class Bezier
{
	public Vector3 origin;
	public Vector3 controlPoint1;
	public Vector3 controlPoint2;
	public Vector3 destination;
	public float length;

	private float precision;
	// samples[i] = Evaluate(i/n), arcLengths[i] = length of the curve from origin to samples[i]
	private Vector3[] samples;
	private float[] arcLengths;

	//------------------------------------------------------------------------
	public Bezier(Vector3 origin, Vector3 controlPoint1, Vector3 controlPoint2, Vector3 destination, float precision)
	{
		this.origin = origin;
		this.controlPoint1 = controlPoint1;
		this.controlPoint2 = controlPoint2;
		this.destination = destination;
		this.precision = precision;

		int n = (int)precision;
		samples = new Vector3[n + 1];
		arcLengths = new float[n + 1];
		samples[0] = origin;
		for( int i = 1; i <= n; ++i )
		{
			samples[i] = Evaluate((float)i / n);
			arcLengths[i] = arcLengths[i - 1] + (samples[i] - samples[i - 1]).magnitude;
		}
		length = arcLengths[n];
	}

	//------------------------------------------------------------------------
	/// <summary>
	/// The curve that continues b from its end, mirrored through that end point: it leaves with
	/// the same tangent, bends the other way and finishes heading the way b started.
	/// </summary>
	public static Bezier RepeatMirrored(Bezier b)
	{
		Vector3 end = b.destination;
		return new Bezier(end, end * 2 - b.controlPoint2, end * 2 - b.controlPoint1, end * 2 - b.origin, b.precision);
	}

	//------------------------------------------------------------------------
	public Vector3 Evaluate(float t)
	{
		float u = 1 - t;
		return origin * (u * u * u) + controlPoint1 * (3 * u * u * t) + controlPoint2 * (3 * u * t * t) + destination * (t * t * t);
	}

	//------------------------------------------------------------------------
	public Vector3 Derivative(float t)
	{
		float u = 1 - t;
		return (controlPoint1 - origin) * (3 * u * u) + (controlPoint2 - controlPoint1) * (6 * u * t) + (destination - controlPoint2) * (3 * t * t);
	}

	//------------------------------------------------------------------------
	/// <summary>
	/// The parameter t at which arcFraction of the length has been covered, found by halving the
	/// parameter range iterations times.
	/// </summary>
	public float Reparameterize(float arcFraction, int iterations)
	{
		float wanted = arcFraction * length;
		float lo = 0;
		float hi = 1;
		for( int i = 0; i < iterations; ++i )
		{
			float mid = (lo + hi) * 0.5f;
			if( ArcLength(mid) < wanted )
				lo = mid;
			else
				hi = mid;
		}
		return (lo + hi) * 0.5f;
	}

	//------------------------------------------------------------------------
	/// <summary>
	/// The point on the curve closest to point: the nearest of the length samples is found, then
	/// the parameter range around it is halved iterations times, keeping the half whose middle lies
	/// closer. t receives the parameter of the point returned.
	/// </summary>
	public Vector3 ClosestPointOnCurveBinary(Vector3 point, int iterations, out float t)
	{
		int n = samples.Length - 1;
		int best = 0;
		for( int i = 1; i <= n; ++i )
		{
			if( (samples[i] - point).sqrMagnitude < (samples[best] - point).sqrMagnitude )
				best = i;
		}

		float lo = Mathf.Max(best - 1, 0) / (float)n;
		float hi = Mathf.Min(best + 1, n) / (float)n;
		for( int i = 0; i < iterations; ++i )
		{
			float mid = (lo + hi) * 0.5f;
			if( (Evaluate((lo + mid) * 0.5f) - point).sqrMagnitude < (Evaluate((mid + hi) * 0.5f) - point).sqrMagnitude )
				hi = mid;
			else
				lo = mid;
		}
		t = (lo + hi) * 0.5f;
		return Evaluate(t);
	}

	//------------------------------------------------------------------------
	/// <summary>
	/// Length of the curve from origin to t, interpolated between the samples.
	/// </summary>
	float ArcLength(float t)
	{
		int n = arcLengths.Length - 1;
		float f = Mathf.Clamp01(t) * n;
		int i = Mathf.Min((int)f, n - 1);
		return Mathf.Lerp(arcLengths[i], arcLengths[i + 1], f - i);
	}
}
