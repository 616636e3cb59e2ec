/*
 * A HUD button that, unless disabled, calls TogglePause(true) on the Controls of the object tagged
 * "ControlInfo". Releasing the Pause input triggers the same click.
 */
using UnityEngine;

public class HelpButton : HUDIconButton
{
	protected override void OnClick()
	{
		if (!disabled)
		{
			GameObject helpObject = GameObject.FindWithTag("ControlInfo");

			if (helpObject)
			{
				Controls controls = helpObject.GetComponent<Controls>();

				if (controls)
				{
					controls.TogglePause(true);
				}
			}
		}
	}

	void Update()
	{
		if (Input.GetButtonUp("Pause"))
		{
			OnClick();
		}

	}
}
