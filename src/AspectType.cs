/// <summary>
/// Named ways a view can scale to match the screen size.
/// </summary>
public enum AspectType
{
	scaleWithResolution,
	keepPixelSize,
	scaleWidth,
	scaleHeight,
	scaleHeightOnly,
	scaleWidthOnly,
	scaleSmart,
}
