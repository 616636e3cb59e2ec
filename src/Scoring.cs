/*
 * Tracks score and XP, storing each XORed with a constant that the getters XOR back out, so both
 * start at 0. Block and harm events add fixed points by damage type. A victory drains the player's
 * health into score while a score sound repeats.
 */
using UnityEngine;
using System.Collections;

public class Scoring : MonoBehaviour
{
	
	const uint cypher = 0xA4BF9D3A;
	
	uint _score = cypher;
	uint _xp = cypher;
	
	public string scoreUpSound = "scoreadd";
	
	ManagedClip scoreClip;
	
	public static Scoring instance;
	
	void Start()
	{
		instance = this;
	}
	
	void OnDestroy()
	{
		instance = null;
	}
	
	public uint score
	{
		get
		{
			return _score ^ cypher;
		}
	}
	
	public uint xp
	{
		get
		{
			return _xp ^ cypher;
		}
	}
	
	public void AddScore(uint amount)
	{
		// The bonus scales the amount and truncates: 320 with an xpFraction of 0.5 becomes 480.
		amount = (uint)((float)amount * (1 + PlayerSaveData.xpFraction));
		// Addition binds tighter than XOR, so the new total is stored XORed again.
		_score = score + amount ^ cypher;
	}
	
	public void AddXP(uint amount)
	{
		_xp = xp + amount ^ cypher;
	}
	
	public void DoBlockScore(GameObject hittee, DamageType t)
	{
		if(hittee.tag != "Player")
			return;
		
		uint increment = 0;
		
		// Damage types not listed add 0.
		switch(t)
		{
			case DamageType.blunt:
				increment += 320;
				break;
			case DamageType.bullet:
				increment += 120;
				break;
			case DamageType.hold:
				increment += 360;
				break;
			case DamageType.projectile:
				increment += 190;
				break;
			case DamageType.sword:
				increment += 80;
				break;
		}
		
		AddScore(increment);
	}
	
	public void DoHarmScore(GameObject hittee, DamageType t)
	{
		if(hittee.tag != "Opponent")
			return;
		
		uint increment = 0;
		
		switch(t)
		{
			case DamageType.blunt:
				increment += 120;
				break;
			case DamageType.bullet:
				increment += 30;
				break;
			case DamageType.hold:
				increment += 160;
				break;
			case DamageType.projectile:
				increment += 90;
				break;
			case DamageType.sword:
				increment += 120;
				break;
		}
		AddScore(increment);
	}
	
	IEnumerator DoHealth(GameObject player)
	{		
		scoreClip = ManagedAudio.GetClip(scoreUpSound);
		CharacterStats cs = player.GetComponent<CharacterStats>();
		float red = 1f;
		StartCoroutine("PlayScoreSound");
		
		while(cs.health > 0)
		{			
			cs.health -= red;
			// Each step takes red health and adds red/maxHealth*5000 points, with red growing 2.5%
			// every 0.05 s; with maxHealth 100, the first step gives 50.
			AddScore((uint)((red / cs.maxHealth) * 5000));
			red *= 1.025f;
			yield return new WaitForSeconds(0.05f);
		}
		
		StopCoroutine("PlayScoreSound");
	}
	
	IEnumerator PlayScoreSound()
	{
		scoreClip = ManagedAudio.GetClip(scoreUpSound);
		while(true)
		{
			scoreClip.PlayOnce();
			yield return new WaitForSeconds(0.1f);
		}
	}
	
	public Coroutine CalculateScores(GameObject player, GameObject enemy, bool victory)
	{
		Character c = enemy.GetComponent<Character>();
		// Defeat gives 3 XP. The returned coroutine lets a caller wait for the health drain, and
		// is null on defeat.
		AddXP((uint)(victory ? c.xpOnVictory : 3));
		
		if(victory)
		{
			return StartCoroutine(DoHealth(player));
		}
		return null;
	}
}
