using UnityEngine;

/// <summary>
/// The display's native resolution, taken when created: in a window the current resolution is
/// the desktop's.
/// </summary>
public class Resolutions
{
	public Resolution nativeResolution;

	public Resolutions()
	{
		nativeResolution = Screen.currentResolution;
	}
}
