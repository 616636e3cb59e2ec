/*
 * Converts incoming damage into the amount actually taken. The base factor is the inverse of
 * baseDefence, multiplied by a per-type sensitivity. For objects tagged Opponent it is also scaled
 * by a factor that shrinks as the saved XP fraction grows.
 */
using UnityEngine;

[System.Serializable]
public class DamageSensitivity : MonoBehaviour {
	public float baseDefence = 1;
	
	public float blunt = 1;
	public float bullet = 1; 
	public float projectile = 1;
	public float sword = 1;
	
	public float xpMaxDamageBoost = 0.5f;
	
	private float baseFactor = 1;
	private float lowLevelFactor = 1.5f;
	private float highLevelFactor = 0.5f;

	void Start() {
		baseFactor = 1.0f / baseDefence;

		if (tag == "Opponent") {
			// calculate what to modify the defence factor with when opponent achieves a high level
			float percXP = PlayerSaveData.xpFraction;
			// Lerp from 1.5 to 0.5: xpFraction 0 takes 1.5 times the damage and 1 takes half; e.g.
			// baseDefence 2 at xpFraction 0.5 gives 0.5 × 1.0 = 0.5.
			float factor = Mathf.Lerp(lowLevelFactor, highLevelFactor, percXP);

			baseFactor *= factor;
		}
	}
	
	public float GetDamage(float damage, DamageType damageType) {
		float factor = baseFactor;
		
		// A damage type not listed uses the base factor alone.
		switch (damageType) {
			case DamageType.blunt:
				factor *= this.blunt;
				break;
			case DamageType.bullet: 
				factor *= this.bullet;
				break;
			case DamageType.projectile:
				factor *= this.projectile;
				break;
			case DamageType.sword:
				factor *= this.sword;
				break;
		}
		
		return damage * factor;
	}
}
