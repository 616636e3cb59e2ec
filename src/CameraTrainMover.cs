using System;

using UnityEngine;
using System.Collections;

//This class shakes the camera as if riding on a train
public class CameraTrainMover : AdditiveCameraScript {
  public float movement = 0.5f;
  public float moveDuration = 0.5f;
  public float repeatRate = 2;
  
  /// Axis along which the camera vibrates
  private Vector3 axis = Vector3.zero;

  /// Temporary cached train shaker component
  private CameraShaker shaker;
  
  /// Magnitude along the axis in which to move the camera
  private float moveMagnitude;

  /// Determined by logic between moveMagnitude and axis
  private Vector3 moveOffset = Vector3.zero;
  
  
  //------------------------------------------------------------------------
  IEnumerator Start() {
    
    yield return LevelInitialization.WaitUntilReady();
    
    CameraControl ctrl = GameObject.FindWithTag ("CameraSystem").GetComponent<CameraControl> ();
    ctrl.AddAdditiveCamera (this);
    // Starts a new shake every repeatRate seconds; if moveDuration is longer, two shakes run at
    // once and fight over the same fields.
    InvokeRepeating("MoveIt", 0, repeatRate);

  }
  
  public void MoveIt() {
    StartCoroutine("MoveItImpl");
  }
  
  /// MoveItImpl co-routine function, which handles the movement
  /// First, it chooses which axis it should use (this single axis is used for the duration of this function)
  /// Next, it chooses how the train should force the view
  /// Finally, the lerps set up will ping-pong the camera in the direction of the "train slam"
	IEnumerator MoveItImpl() {
		// Half the time goes out and half comes back, so one shake lasts moveDuration in all.
		Timer timer = new Timer(0.5f * moveDuration);
	  
	  //The axis is determined by decide how the train should "shake"
	  float dice = UnityEngine.Random.value;
	  if (dice < 0.5f) {
	    // The axis is read from the transform once per shake, so it stays fixed while the shake
	    // runs.
	    axis = transform.forward;
	  } else {
	    axis = transform.up;
	  }
		
	  moveMagnitude = 0;
	  moveOffset = Vector3.zero;
		
	  dice = UnityEngine.Random.value;
	  // Random sign with even odds, so the jolt can go either way along the axis.
	  float moveDir = dice < .5f ? 1 : -1;
		

	  float start = 0;
	  float dest = movement*moveDir;  
	  while ((bool)timer) {
	    //Move in one direction
	    moveMagnitude = Mathf.Lerp(start, dest, timer.progress);
	    moveOffset = axis * moveMagnitude;
	    yield return null;
	  }
	 
	  // Snaps to the peak, so the return always starts from the full distance.
	  moveMagnitude = dest;
	  start = dest;
		
	  timer = new Timer(0.5f * moveDuration);
		
	  while ((bool)timer) {

	    //Then lerp back
	    moveMagnitude = Mathf.Lerp(start, 0, timer.progress);
	    moveOffset = axis * moveMagnitude;
	    yield return null;
	  }
		
	  //Finally stop the moving offset
	  moveOffset = Vector3.zero;
	}
	
	//------------------------------------------------------------------------
	public override void GetPositionOffset(ref Vector3 offset, Vector3 fwd, Vector3 up)
	{
		offset = offset + moveOffset;
	}
}
