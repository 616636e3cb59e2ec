/*
 * A HUD button that toggles the game's audio setting. It swaps its normal and hover icons to match
 * the current on or off mode.
 */
using UnityEngine;

public class AudioButton : HUDIconButton
{
	public Texture2D onIcon;
	public Texture2D onHover;
	public Texture2D offIcon;
	public Texture2D offHover;

	protected override void Initialize ()
	{
		UpdateIcons();
	}

	private void UpdateIcons()
	{
		if (GameSettings.audioMode == GameSettings.AudioMode.off)
		{
			icon = offIcon;
			mouseOverIcon = offHover;
		}
		else
		{
			icon = onIcon;
			mouseOverIcon = onHover;
		}
	}

	protected override void OnClick ()
	{
		// Toggle first so that UpdateIcons reads the new mode.
		GameSettings.ToggleAudio();
		UpdateIcons();
	}
}
