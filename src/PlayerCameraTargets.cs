/*
 * Holds a left and a right Transform for other components to read, with no behaviour of its own.
 */
using UnityEngine;

public class PlayerCameraTargets : MonoBehaviour {
	public Transform targetLeft;
	public Transform targetRight;
}
