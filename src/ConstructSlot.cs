/*
 * Serializable per-slot settings and energy bookkeeping for one construct choice. Initialize must
 * run first: it fills energy to the 100 limit, copies the prefab's preferred range, scales cost
 * and recharge by experience, and starts an endless Recharge coroutine. ConsumeEnergy then charges
 * a flat cost for oneShot prefabs, or a per-frame amount for held ones.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class ConstructSlot {
	public enum SpawnLocation {
		unspecified,
		leftHand,
		rightHand,
		bothHands,
		head
	}
	public string name;
	public bool available = true;
	public SpawnLocation spawnLocation;
	public Construct prefab;
	public bool consumesEnergy = true;
	public float cost = 10f;
	public float rechargeRate = 10f;
	public float minXPEnergyFactor = 1f;
	public float maxXPEnergyFactor = 1f;
	public float selectionOddsGround = 1f;
	public float selectionOddsAir = 1f;
	public Texture2D icon;
	public GameButton button;
	protected float energyLimit = 100f;
	protected float experiencePoints;
	protected float currentEnergy;
	public float _preferredRange = -1f;
	/// <summary>
	/// A oneShot prefab costs cost once. Other types cost (cost + rechargeRate) per second of
	/// frames, which cancels the recharge and leaves a net drain of cost per second. With cost 10,
	/// rechargeRate 10 and a 0.02 s frame, 0.4 is taken and 0.2 comes back.
	/// </summary>
	protected float neededEnergy {
		get {
			if(prefab == null)
				return 0.0f;
			float result = cost;
			if(prefab.interactionType != Construct.InteractionType.oneShot) {
				result = (cost + rechargeRate) * Time.deltaTime;
			}
			return result;
		}
	}
	public float preferredRange {
		get {
			return _preferredRange;
		}
		set {
			_preferredRange = value;
		}
	}
	public float maxEnergy {
		get {
			return energyLimit;
		}
	}
	public float energy {
		get {
			return currentEnergy;
		}
	}
	public float energyFrac {
		get {
			return energy/maxEnergy;
		}
	}
	public bool hasEnergy {
		get {
			// The comparison is strict: with 10 energy left and a cost of 10, this is false.
			return neededEnergy < currentEnergy;
		}
	}
	public float selectionOdds {
		get {
			float odds = selectionOddsGround;
			if((fm != null) && (fm.mode == FloatMode.Mode.flying)) {
				odds = selectionOddsAir;
			}
			return odds;
		}
	}
	
	protected FloatMode fm;
	
	public void Initialize() {
		GameObject camSystem = GameObject.FindGameObjectWithTag("FloatMode");
		if(camSystem != null) {
			fm = camSystem.GetComponent<FloatMode>();
		}
		currentEnergy = maxEnergy;
		_preferredRange = prefab.preferredRange;
		// A larger factor slows recharge and raises cost. At a factor of 2, a rechargeRate of 10
		// becomes 5 and a cost of 10 becomes 20.
		float posEnergyFactor = Mathf.Lerp(minXPEnergyFactor, maxXPEnergyFactor, PlayerSaveData.xpFraction);
		rechargeRate /= posEnergyFactor;
		cost *= posEnergyFactor;
		Coroutines.Run(Recharge());
	}
	
	public IEnumerator Recharge() {
		while(true) {
			if(currentEnergy < maxEnergy) {
				float recharged = currentEnergy + rechargeRate * Time.deltaTime;
				currentEnergy = Mathf.Min(maxEnergy, recharged);
			}
			yield return null;
		}
	}
	
	public bool ConsumeEnergy() {
		if(hasEnergy) {
			if(consumesEnergy)
				currentEnergy -= neededEnergy;
			return true;
		}
		return false;
	}
}
