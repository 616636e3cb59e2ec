/*
 * Waits for Support's parameters, then loads the scene after the current one in build order.
 */
using System.Collections;
using UnityEngine;

public class Setup : MonoBehaviour
{
	IEnumerator Start() {
		yield return Support.WaitForParameters();
		Utils.LoadScene(Application.loadedLevel+1);
	}
}
