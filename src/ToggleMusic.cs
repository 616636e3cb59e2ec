/*
 * Each frame, pressing O toggles music through GameSettings.
 */
using UnityEngine;

public class ToggleMusic : MonoBehaviour
{
	void Update()
	{
		if(Input.GetKeyDown(KeyCode.O))
		{
			GameSettings.ToggleMusic();
		}
	}
}
