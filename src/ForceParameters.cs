/*
 * At startup, waits until Support.WaitForParameters completes, then loads the scene that follows
 * the current one by build index.
 */
using UnityEngine;

public class ForceParameters : MonoBehaviour {
  private System.Collections.IEnumerator Start() {
    Debug.Log("SETUP: Waiting for params...");
        
    yield return Support.WaitForParameters();
        
    Debug.Log("SETUP: params received. Proceeding to next scene...");
        
    Utils.LoadScene(Application.loadedLevel + 1);
  }
}
