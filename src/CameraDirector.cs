using UnityEngine;
using System.Collections;
using System.Collections.Generic;

//This class handles the camera in the start of the game, where it pans between a couple of different settings while starting the level
public class CameraDirector : MonoBehaviour 
{
	public CameraScript mainScript;
	public List<CameraPanToTarget> introPans = null;
	public bool	sendStartEventAfterPans = false;
	public bool fadeBetweenShots = true;
	public float fadeTime = 0.5f;
	
	CameraControl		control = null;
	List<Character> 	characters = null;
	bool				interruptPans = false;
	
	//------------------------------------------------------------------------
	IEnumerator Start() 
	{
		// Fader.Maxxed is called before anything else, so the first intro pan can fade in from it.
		Fader.Maxxed();
		control = GetComponent(typeof(CameraControl)) as CameraControl;
		control.AddAdditiveCamera(GetComponent(typeof(CameraShaker)) as CameraShaker);
		
		// Disabled until the level reports ready, so nothing else sees this component half set up.
		enabled = false;		// disable this component during initialization to avoid script execution order problems
		
		// wait till the level has been officially started before turning the component on, start listening for the start input, and play the pans
		yield return LevelInitialization.WaitUntilReady();
		
		enabled = true;			
		characters = new List<Character>();
		// Both the "Player" and "Opponent" tags must exist with a Character component, or this
		// throws.
		characters.Add( GameObject.FindWithTag("Player").GetComponent<Character>() );
		characters.Add( GameObject.FindWithTag("Opponent").GetComponent<Character>() );
	
		// Wait for key event can be played at any time
		StartCoroutine("CheckKey");
		
		// start the intro sequence playing
		StartCoroutine("PlayIntroSequence");
	}
	
	//------------------------------------------------------------------------------------------------
	void AllowCharacterControls(bool on)
	{
		foreach( Character character in characters )
		{
			// Passes itself along with the flag, so both the lock and the unlock come from this
			// director.
			character.SetControls(on, this);
		}
	}
	
	//------------------------------------------------------------------------------------------------
	IEnumerator PlayIntroSequence()
	{
		// disable character controls
		AllowCharacterControls(false);
		
		foreach( CameraPanToTarget pan in introPans )
		{
			// Cuts straight to each pan, with no blend from the previous shot.
			control.HardCut(pan);
			
			Fader.FadeIn(fadeTime);
			
			while( pan.playing && !interruptPans ) yield return null;
			
			// Clears the active camera before the fade out, between one pan and the next.
			control.HardCut(null);

			if( fadeBetweenShots )
			{
				yield return Fader.FadeOut(fadeTime);
			}
			
			// Checked after the fade, so a skipped pan still finishes fading out before the main
			// camera comes in.
			if( interruptPans )
				break;
		}
		
		// Reached whether the pans ran out or were skipped, so controls are always given back.
		control.HardCut(mainScript);
		Fader.FadeIn(fadeTime);
		
		// turn character controls back on
		AllowCharacterControls(true);
	}
	
	//------------------------------------------------------------------------------------------------
	IEnumerator CheckKey()
	{
		// Any held key ends the intro, and stays ending it for the rest of the play.
		while( !Input.anyKey )
		{
			yield return null;
		}
		// skip pans:
		interruptPans = true;	
	}
}
