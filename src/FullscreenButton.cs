/*
 * A HUD button that toggles fullscreen, entering it at the native resolution. The icons follow
 * Screen.fullScreen every frame, so changes made outside this button also show.
 */
using UnityEngine;

public class FullscreenButton : HUDIconButton
{
	Resolutions res;

	public Texture2D onIcon;
	public Texture2D onHover;
	public Texture2D offIcon;
	public Texture2D offHover;

	private void Awake()
	{
		res = new Resolutions();
	}

	protected override void Initialize ()
	{

	}

	private void Update()
	{
		if (!Screen.fullScreen)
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
		if (Screen.fullScreen)
		{
			Screen.fullScreen = false;
		}
		else
		{
			Screen.SetResolution(res.nativeResolution.width, res.nativeResolution.height, true);
		}
	}
}
