using UnityEngine;

/// <summary>
/// A camera pose provider driven by CameraControl. pos, fwd and up arrive holding last frame's
/// values, so a script can damp from them; fwd may be left unnormalized.
/// </summary>
public class CameraScript : MonoBehaviour
{
	//------------------------------------------------------------------------
	public virtual void GetPositionAndLookVector(ref Vector3 pos, ref Vector3 fwd, ref Vector3 up)
	{
	}

	//------------------------------------------------------------------------
	/// <summary>
	/// The default leaves the field of view unchanged.
	/// </summary>
	public virtual void GetFieldOfView(ref float fov)
	{
	}

	//------------------------------------------------------------------------
	/// <summary>
	/// Called by CameraControl when this script becomes the one driving the camera.
	/// </summary>
	public virtual void OnStartMoving()
	{
	}

	//------------------------------------------------------------------------
	/// <summary>
	/// Called by CameraControl when another script takes over the camera.
	/// </summary>
	public virtual void OnStopMoving()
	{
	}
}
