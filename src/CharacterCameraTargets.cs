/*
 * Holds a head Transform and a CameraSubject enum with none, player and opponent.
 */
using UnityEngine;

public class CharacterCameraTargets : MonoBehaviour
{
	public Transform head;
	
	public enum CameraSubject
	{
		none = 0,
		player = 1,
		opponent = 2,
	}
}
