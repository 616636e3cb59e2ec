using UnityEngine;

/// <summary>
/// An extra camera offset that CameraControl adds on top of the active script's pose.
/// </summary>
public class AdditiveCameraScript : MonoBehaviour
{
	//------------------------------------------------------------------------
	/// <summary>
	/// Adds this script's offset to offset; fwd and up are the camera's current look and up
	/// vectors.
	/// </summary>
	public virtual void GetPositionOffset(ref Vector3 offset, Vector3 fwd, Vector3 up)
	{
	}
}
