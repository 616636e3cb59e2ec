/*
 * At start, sets the invulnerable flag on the Player and Opponent CharacterStats, and shows a
 * warning label while the flag is on.
 */
using UnityEngine;

public class FightersInvulnerable : MonoBehaviour
{
	public bool invulnerable = true;
	void Start()
	{
		GameObject.FindWithTag("Player").GetComponent<CharacterStats>().invulnerable = invulnerable;
		GameObject.FindWithTag("Opponent").GetComponent<CharacterStats>().invulnerable = invulnerable;
		
		// Disabling the component also stops OnGUI, which hides the label.
		if(!invulnerable)
			enabled = false;
	}
	
	void OnGUI()
	{
		GUI.Label(new Rect(400, 150, 300, 100), "FIGHTERS INVULNERABLE");
	}
}
