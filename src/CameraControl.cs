using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Drives the Camera on this object or its children from a stack of CameraScript layers. The
/// highest layer holding a script is active; with every layer empty, mainScript is. Additive
/// scripts add their offsets on top of the active script's pose.
/// </summary>
public class CameraControl : MonoBehaviour
{
	public const int layerCount = 10;

	public CameraScript mainScript = null;

	private CameraScript[] layers = new CameraScript[layerCount];
	private List<AdditiveCameraScript> additives = new List<AdditiveCameraScript>();
	private CameraScript active = null;
	private Camera cam = null;

	// the pose the camera had last frame, before additive offsets:
	private Vector3 cameraPos;
	private Vector3 cameraFwd;
	private Vector3 cameraUp;
	private float cameraFov;

	// the active script's own output last frame, fed back to it by ref:
	private Vector3 scriptPos;
	private Vector3 scriptFwd;
	private Vector3 scriptUp;
	private float scriptFov;

	// the pose a crossfade blends from, and how far it has got (1 = fully on the active script):
	private Vector3 fadePos;
	private Vector3 fadeFwd;
	private Vector3 fadeUp;
	private float fadeFov;
	private float blend = 1;
	private int fadeCount = 0;

	//------------------------------------------------------------------------
	void Awake()
	{
		cam = GetComponentInChildren<Camera>();
		cameraPos = cam.transform.position;
		cameraFwd = cam.transform.forward;
		cameraUp = cam.transform.up;
		cameraFov = cam.fieldOfView;
	}

	//------------------------------------------------------------------------
	void Start()
	{
		// The additive scripts on this object or under it (a shaker, say) offset the camera from the start.
		foreach( AdditiveCameraScript additive in GetComponentsInChildren<AdditiveCameraScript>() )
			AddAdditiveCamera(additive);

		// mainScript drives the camera from the start unless a layer was already set.
		if( SwitchToTopScript() )
			Debug.Log("CameraControl: cut to " + ScriptName(active));
	}

	//------------------------------------------------------------------------
	/// <summary>Adds script's offset to the camera's, once (Start adds those on this object or under it).</summary>
	public void AddAdditiveCamera(AdditiveCameraScript script)
	{
		if( !additives.Contains(script) )
			additives.Add(script);
	}

	//------------------------------------------------------------------------
	/// <summary>A cutscene's hard cut: on the top layer, like its crossfade.</summary>
	public void HardCut(CameraScript script)
	{
		HardCut(script, layerCount - 1);
	}

	//------------------------------------------------------------------------
	/// <summary>
	/// Puts script on layer (null clears it) and switches the camera at once if the active script
	/// changes.
	/// </summary>
	public void HardCut(CameraScript script, int layer)
	{
		layers[layer] = script;
		if( SwitchToTopScript() )
		{
			// a hard cut ends any crossfade in progress
			fadeCount++;
			blend = 1;
			Debug.Log("CameraControl: cut to " + ScriptName(active));
		}
	}

	//------------------------------------------------------------------------
	/// <summary>A cutscene's crossfade: on the top layer, over the shots of the layers below.</summary>
	public Coroutine CrossFade(CameraScript script, float duration)
	{
		return CrossFade(script, duration, layerCount - 1, EasingType.easeInOut);
	}

	//------------------------------------------------------------------------
	/// <summary>
	/// Puts script on layer (null clears it) and, if the active script changes, blends from the
	/// current camera pose to the new script over duration. The coroutine ends with the blend;
	/// without a change it is null.
	/// </summary>
	public Coroutine CrossFade(CameraScript script, float duration, int layer, EasingType easingType)
	{
		layers[layer] = script;
		if( !SwitchToTopScript() )
			return null;

		Debug.Log("CameraControl: crossfade to " + ScriptName(active) + " over " + duration + "s");
		fadePos = cameraPos;
		fadeFwd = cameraFwd;
		fadeUp = cameraUp;
		fadeFov = cameraFov;
		return StartCoroutine(Fade(duration, EasingFunction.Create(easingType)));
	}

	//------------------------------------------------------------------------
	IEnumerator Fade(float duration, EasingFunction easing)
	{
		int id = ++fadeCount;
		Timer timer = new Timer(duration);
		// a later crossfade or hard cut takes over by raising fadeCount
		while( (bool)timer && id == fadeCount )
		{
			blend = easing.Ease(timer.progress);
			yield return null;
		}
		if( id == fadeCount )
			blend = 1;
	}

	//------------------------------------------------------------------------
	/// <summary>
	/// Makes the highest filled layer (or mainScript) the active script, telling the old one it
	/// stops and the new one it starts. Returns whether the active script changed.
	/// </summary>
	bool SwitchToTopScript()
	{
		CameraScript top = mainScript;
		for( int i = layerCount - 1; i >= 0; --i )
		{
			if( layers[i] != null )
			{
				top = layers[i];
				break;
			}
		}
		if( top == active )
			return false;

		if( active != null )
			active.OnStopMoving();
		active = top;

		// the new script damps from where the camera is now
		scriptPos = cameraPos;
		scriptFwd = cameraFwd;
		scriptUp = cameraUp;
		scriptFov = cameraFov;

		if( active != null )
			active.OnStartMoving();
		return true;
	}

	//------------------------------------------------------------------------
	string ScriptName(CameraScript script)
	{
		return script != null ? script.gameObject.name : "none";
	}

	//------------------------------------------------------------------------
	void LateUpdate()
	{
		// Scripts switch themselves off until their level is ready; the camera holds still till then.
		if( active != null && active.enabled )
		{
			active.GetPositionAndLookVector(ref scriptPos, ref scriptFwd, ref scriptUp);
			active.GetFieldOfView(ref scriptFov);

			if( blend < 1 )
			{
				cameraPos = Vector3.Lerp(fadePos, scriptPos, blend);
				cameraFwd = Vector3.Slerp(fadeFwd.normalized, scriptFwd.normalized, blend);
				cameraUp = Vector3.Slerp(fadeUp, scriptUp, blend);
				cameraFov = Mathf.Lerp(fadeFov, scriptFov, blend);
			}
			else
			{
				cameraPos = scriptPos;
				cameraFwd = scriptFwd;
				cameraUp = scriptUp;
				cameraFov = scriptFov;
			}
		}

		Vector3 offset = Vector3.zero;
		foreach( AdditiveCameraScript additive in additives )
		{
			additive.GetPositionOffset(ref offset, cameraFwd, cameraUp);
		}

		cam.transform.position = cameraPos + offset;
		cam.transform.rotation = Quaternion.LookRotation(cameraFwd, cameraUp);
		cam.fieldOfView = cameraFov;
	}
}
