/*
 * Holds a character's health, scaled at Awake by the saved XP fraction. It applies damage unless
 * invulnerable, and on the first lethal hit it reports the defeat to the CombatPhase and prevents
 * most moves.
 */
using UnityEngine;

public class CharacterStats : MonoBehaviour {

	private CombatPhase combatPhase;
	
	public bool invulnerable;
	public float health = 100;
	private float _maxHealth = 100;
	public float maxHealth { get { return _maxHealth; } }
	public float healthFrac { get { return health / maxHealth; } }
	
	protected bool _alive = true;
	public bool alive { get { return _alive; } }

	//* level
	public float minXPHealthFactor = 1;
	public float maxXPHealthFactor = 1;
	
	Character character;
	
	void Awake() {
		character = GetComponent<Character>();
		combatPhase = GameObject.FindWithTag("CombatPhase").GetComponent<CombatPhase>();
		
		// e.g. factors 1 and 2 with xpFraction 0.5 give 1.5, so health 100 becomes 150, and that
		// becomes the maximum ResetAll restores.
		float healthFactor = Mathf.Lerp(minXPHealthFactor, maxXPHealthFactor, PlayerSaveData.xpFraction);
		health *= healthFactor;
		_maxHealth = health;

		ResetAll();
	}
	
	void ResetAll() {
		health = _maxHealth;
		_alive = true;
	}
	
	public void DoHarm(float points) {
		if (invulnerable) {
			return;
		}
		
		health -= points;
		
		if (health <= 0) {
			health = 0;
			// Only the first lethal hit calls Died and adds the Prevent counts; later hits keep
			// health at zero.
			if (_alive) {
				Died();
				// Gravity is not in the list, so a defeated character still falls.
				character.meta.Prevent(MoveType.block, MoveType.getHit, MoveType.jump, MoveType.move, MoveType.rotate, MoveType.saw, MoveType.selectConstruct, MoveType.sideStep, MoveType.useConstruct);
			}
			_alive = false;
		}
	}
	
	void Died() {
		combatPhase.OnCharacterDefeated(gameObject);
	}
}
