/// <summary>
/// Pivot modes; fixedAlign is the only value defined.
/// </summary>
public enum PivotType
{
	fixedAlign,
}
