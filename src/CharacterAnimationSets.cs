using System;
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Handles animation changes when animations change based on state.
/// </summary>
/// <remarks>
/// (formally CharacterAnimationAttackMove) Based on this class, the
/// attack and move animations are selected based on attack level.
/// The used classes swap animation sets, depending on the selected
/// weapon which is supported by this class.
/// </remarks>
public class CharacterAnimationSets : MonoBehaviour
{
	public enum AnimationMode
	{
		none,
		standing,
		flying,
		gatlingStanding,
		chainsawStanding,
		swordsStanding,
		staffStanding,
		gunStanding,
		crossbowStanding,
		any = 99
	}
	
	// Animation classes (animator)
	private Animation anim;
	private AnimationProperties props;
			
	// public members
	public CharacterAnimationSets.AnimationEntry[] animations;
	private AnimationMode _currentMode = AnimationMode.standing;
	/// <summary>
	/// This records the mode each caller last saw, so that Changed can report a mode switch once
	/// per caller.
	/// </summary>
	private Dictionary<object, AnimationMode> objects = new Dictionary<object, AnimationMode>();
			
	/// <summary>
	/// Generate an exception if the selected animation is not existing. Used to catch
	/// faulty animation names in code. It is highly recommended to keep this enabled.
	/// </summary>
	public bool generateExceptions = true;
		
	private Dictionary<string, AnimationEntry> anims = new Dictionary<string, AnimationEntry>();
	
	[Serializable]
	public class AnimationForMode
	{
	    public CharacterAnimationSets.AnimationMode mode;
	    public string name;
	}
	
	[Serializable]
	public class AnimationEntry
	{
	    public string animationName;
	    public CharacterAnimationSets.AnimationForMode[] animationsPerMode;

        /// <summary>
        /// An entry for mode any wins at once, wherever it sits in the list. Otherwise the last
        /// entry matching the mode is used, and if none matches, def is returned.
        /// </summary>
        public string Get(AnimationMode am, string def)
        {
            string name = def;
            foreach (AnimationForMode a in animationsPerMode)
            {
                if (a.mode == AnimationMode.any)
                {
                    return a.name;
                }
                if (a.mode == am)
                {
                    name = a.name;
                }
            }
            return name;
        }
	}
	
	public AnimationMode currentMode
	{
		get {
			return _currentMode;
		}
		set {
			_currentMode = value;
		}
	}
	
	// wakeup
	void Awake()
	{
		// When two entries share a name, the first one is kept and later ones are ignored.
		foreach(AnimationEntry a in animations)
		{
			if (!anims.ContainsKey(a.animationName)) {
				anims.Add (a.animationName, a); 
			}
		}
		anim = GetComponentInChildren<Animation>();
		props = GetComponent<AnimationProperties>();
	}

    /// <summary>
    /// This looks up the clip for the current mode. It throws when the name or mode is unknown and
    /// generateExceptions is set.
    /// </summary>
    public virtual AnimationState this[string name]
    {
        get
        {
            return anim[GetName(name)];
        }
    }
	
	private string GetName(string name)
	{
		if (!anims.ContainsKey(name))
		{
			if (generateExceptions)
			    throw new Exception("CharacterAnimationSets does not contain an animation called '" + name + "'");
			else
				return name;
		}
		
		// The fallback here is null only so that a missing mode can raise an error. With
		// exceptions off, the plain name is used instead. For example, with exceptions off, "jump"
		// with no flying entry plays the clip named "jump".
		string def = anims[name].Get(currentMode, generateExceptions ? null : name);

		if (generateExceptions && def == null)
		    throw new Exception("CharacterAnimationSets does not contain a entry for mode '" + currentMode + " for animation '" + name + "'");
		
		return def;
	}
	
	public bool Changed(object o)
	{
		// A caller seen for the first time starts at none, so its first call returns true unless
		// the current mode is none.
		if (!objects.ContainsKey(o))
		{
			objects.Add(o, AnimationMode.none);
		}
		bool retVal = (currentMode != objects[o]);
		objects[o] = currentMode;
		return retVal;
	}
	
	public bool IsPlaying(string name)
	{
		return anim.IsPlaying(GetName(name));
	}
	
	public void Stop(string name)
	{
		anim.Stop(GetName(name));
	}
	
	public void Blend(string name, float value)
	{
		name = GetName(name);
		// The fade time is looked up by the resolved clip name, not the logical name.
		anim.Blend(name, value, props.GetFadeInTime(name));
	}
	
	public void CrossFade(string name)
	{
		name = GetName(name);
		anim.CrossFade(name, props.GetFadeInTime(name));
	}
}
