/// <summary>
/// Easing curves: in, out, both ways, and a milder both.
/// </summary>
public enum EasingType
{
	easeIn,
	easeOut,
	easeInOut,
	easeInOutMild,
}
