using UnityEngine;

/// <summary>
/// Holds references to all game relevant properties of a character.
/// Also enables sending messages to a character.
/// </summary>
public class Character : MonoBehaviour {
    public Texture2D portrait;
    public Texture2D dialoguePortrait;
    public string nameID;
    
    public string dialogueID = "sinestro_introtext";
    public string dialogueRevisitID = "sinestro_introtext_revisit";
    public string victoryTextID = "sinestro_won";
    public string defeatTextID = "sinestro_lost";
    public string resultWonID = "sinestro_result_title_won";
    public string resultLostID = "sinestro_result_title_lost";
    public string levelID = "sinestro_levelname";
    public string imageElement2D = "SINESTRO_RESULT_IMAGE";
        
    public int xpOnVictory = 10;
    
    /// <summary>
    /// This property can be deprecated when boss mode is fully supported
    /// </summary>
    public bool controlAllowed = false;

    protected bool _allowControl = false;
    protected bool allowControl
    {
        get { return _allowControl; }
        // This keeps the public controlControlAllowed flag in step with the private one. Turning
        // control off blocks every action through meta, and turning it on clears every block.
        set
        {
            _allowControl = value;
            controlAllowed = _allowControl;
            if (value == false)
            {
                meta.PreventAll();
            }
            else
            {
                meta.ClearAll();
            }
        }
    }
    
	private CharacterStats _stats;
	/// <summary>
	/// Each component getter looks in this object and its children on first use and caches the
	/// result. If nothing is found, it returns null and searches again on the next call.
	/// </summary>
	public CharacterStats stats {
		get{ if (_stats == null) _stats = GetComponentInChildren<CharacterStats>();
		return _stats;}
	}
	
	private CharacterMovementAnimation _movementAnimation;
	public CharacterMovementAnimation movementAnimation {
		get{ if (_movementAnimation == null) _movementAnimation = GetComponentInChildren<CharacterMovementAnimation>();
		return _movementAnimation;}
	}
	
	private CharacterController _controller;
	public CharacterController controller {
		get{if (_controller == null)_controller = GetComponentInChildren<CharacterController>();
		return _controller;}
	}
	
	private GroundedChecker _groundedChecker;
	public GroundedChecker groundedChecker {
		get{if (_groundedChecker == null) _groundedChecker = GetComponentInChildren<GroundedChecker>();
		return _groundedChecker; }
	}
	
	private AnimationProperties _properties;
	public AnimationProperties properties {
		get{if (_properties == null) _properties = GetComponentInChildren<AnimationProperties>();
		return _properties;}
	}
	
	private CharacterAnimationSets _animation;
	public CharacterAnimationSets animation {
		get{if (_animation == null) _animation = GetComponentInChildren<CharacterAnimationSets>();
		return _animation;}
	}
	
	private CharacterCombatController _combat;
	public CharacterCombatController combat {
		get{if (_combat == null) _combat = GetComponentInChildren<CharacterCombatController>();
		return _combat; }
	}
	
	private CharacterMovementController _movement;
	public CharacterMovementController movement {
		get{if (_movement == null) _movement = GetComponentInChildren<CharacterMovementController>();
		return _movement;}
	}
	
	private CharacterMeta _meta;
	public CharacterMeta meta {
		get{
			if (_meta == null) _meta = GetComponentInChildren<CharacterMeta>();
			return _meta; }
	}
	
    private GameObject _enemy;
    public GameObject enemy
    {
        get
        {
            // The search is cached. It runs again only while no object with the target tag has
            // been found, or after the found one is destroyed.
            if (_enemy == null)
            {
                // Player and opponent find each other by tag. Any object not tagged "Player" looks
                // for "Player", so a character with neither tag targets the player.
                _enemy = GameObject.FindWithTag((gameObject.tag == "Player") ? "Opponent" : "Player");
            }
            return _enemy;
        }
    }
    
    
    
    /// <summary>
    /// The MonoBehaviour argument has no effect.
    /// </summary>
    public void SetControls(bool allow, MonoBehaviour mb)
    {
        allowControl = allow;
    }

    /// <summary>
    /// Invoke this function to broadcast a message to its children. This works recursively.
    /// </summary>
    /// <remarks>
    /// The thing we want to achieve here is to re-wire some actions.
    /// If there is a move, attack or movement animation, we want this to re-send a 'MessageAnimation',
    /// so that characters can react on them. This is not possible without a hierarchy however,
    /// as they might be within an object lying in the root or deeper in a hierarchy. Unfortunately,
    /// you cannot send a 'SendAll' or 'BroadcastAll' messages and if you send a 'Broadcast' message, 'it
    /// stops up on the first object that accepts it'. So we need to invoke this method here.
    /// </remarks>
    public void Broadcast(string message)
    {
        Broadcast(message, null);
    }

    /// <summary>
    /// This sends the message to this object and all of its descendants. Objects with no handler
    /// are skipped without error.
    /// </summary>
    public void Broadcast(string message, object arg)
    {
        // The check skips the broadcast once the game object has been destroyed.
        if (gameObject)
            gameObject.BroadcastMessage(message, arg, SendMessageOptions.DontRequireReceiver);
    }
}
