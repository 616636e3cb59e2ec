/*
 * On Awake, copies the scene's chosen environment into the static field; the other statics hold
 * fixed level constants.
 */
using UnityEngine;

public class LevelInformation : MonoBehaviour {
	
	public Environment environmentType = environment;
	public static Environment environment = Environment.water;
	
	public static float maxScore = 750000;
	public static float maxTime = 60*8;
	
	public static int lapsToWin = 3;
	
	
	
	void Awake() {
		environment = environmentType;
	}
}
