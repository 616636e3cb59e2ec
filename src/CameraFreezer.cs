using UnityEngine;
using System.Collections;

//This class is intended for "freezing" the camera when something's happening and I want attention brought to that

public class CameraFreezer : MonoBehaviour {

  /// <summary>
  /// Intentionally empty.
  /// </summary>
  void Start() {
  }
  
  
  /// <summary>
  /// The coroutine ends at once, so freezing has no effect for now.
  /// </summary>
  public void Freeze(float duration) {
    StartCoroutine("FreezeTime", duration);
  }
  
  IEnumerator FreezeTime(float duration) {
    yield break;
  }

}
