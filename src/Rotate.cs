using UnityEngine;

public class Rotate : MonoBehaviour
{
	public float X_Rot;
	public float Y_Rot;
	public float Z_Rot;

	// Update is called once per frame
	void Update ()
	{
		// Rates are in degrees per second, scaled by frame time so speed does not depend on frame
		// rate.
		transform.Rotate(X_Rot * Time.deltaTime, Y_Rot * Time.deltaTime, Z_Rot * Time.deltaTime);
	}
}
