using UnityEngine;
/// <summary>
/// This class only supports cubic bezier curves with the first point as (0,0) and the second point as (1,1)
/// as well as 2-dimensional curves.
/// </summary>
public class EasingFunction{
	Bez2D curve;
	public EasingFunction (Vector2 control1, Vector2 control2) {
		curve = new Bez2D(control1, control2);
	}
	public float Ease(float val){
		return curve.BezierFunction(val);
	}
	
	/// <summary>
	/// Shared single instances; callers must treat them as read-only.
	/// </summary>
	public static readonly EasingFunction easeOut = new EasingFunction( new Vector2(0.4f, 0.9f), new Vector2(0.5f, 0.9f));
	public static readonly EasingFunction easeIn = new EasingFunction(new Vector2(0.9f, 0.4f), new Vector2(0.9f, 0.5f));
	public static readonly EasingFunction easeInOut = new EasingFunction(new Vector2(0.42f, 0.0f), new Vector2(0.58f, 1));
    public static readonly EasingFunction easeInOutMild = new EasingFunction(new Vector2(0.1f, 0.0f), new Vector2(0.9f, 1));

	public static EasingFunction Create(EasingType type)
	{
		switch( type )
		{
		case EasingType.easeIn: return easeIn;
		case EasingType.easeOut: return easeOut;
		case EasingType.easeInOut: return easeInOut;
        case EasingType.easeInOutMild: return easeInOutMild;
		}
		// Unknown types yield null, so callers must check.
		return null;
	}
}
