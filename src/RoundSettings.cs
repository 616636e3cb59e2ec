/*
 * Holds each round's float mode, flying-scene flag and spawn points. currentRound starts at -1, so
 * the first NextRound selects index 0 and roundNumber reports 1. The position getters read the
 * current round's entry.
 */
using UnityEngine;
using System.Collections.Generic;

public class RoundSettings : MonoBehaviour {

	[System.Serializable]
	public class Round
	{
		public FloatMode.Mode floatMode;
		public bool playFlyScenematic;
		public Transform playerPosition;
		public Transform opponentPosition;
	}

	public int maxRounds = 3;
	private int currentRound;

	/// <summary>
	/// Only the capacity is 3; the list starts empty until entries are added.
	/// </summary>
	public List<Round> settingsPerRound = new List<Round>(3);
	public GameObject playerPrefab;
	public GameObject enemyPrefab;

	/// <summary>
	/// Requires NextRound to have been called and the index to be within settingsPerRound.
	/// Otherwise the indexer throws.
	/// </summary>
	public Round currentRoundSettings { get { return settingsPerRound[currentRound]; } }
	public int roundNumber { get { return currentRound + 1; } }

	void Awake()
	{
		currentRound = -1;
	}

	public void NextRound()
	{
		currentRound ++;
	}

	public Transform GetPlayerPositionForRound()
	{
		return currentRoundSettings.playerPosition;
	}

	public Transform GetEnemyPositionForRound()
	{
		return currentRoundSettings.opponentPosition;
	}

	void OnDrawGizmos()
	{
		// Checks the index first so the editor never reads out of range before the first round.
		if (currentRound < 0 || currentRound >= settingsPerRound.Count || currentRoundSettings == null)
			return;
		
		Gizmos.color = Color.red;
		// A 0.5×1.8×0.5 box raised by 0.9 so its base sits on the spawn point: red for the
		// opponent, green for the player.
		Vector3 size = new Vector3(0.5f, 1.8f, 0.5f);
		Gizmos.DrawWireCube(currentRoundSettings.opponentPosition.position + new Vector3(0f, size.y * 0.5f, 0f), size);
		
		Gizmos.color = Color.green;
		Gizmos.DrawWireCube(currentRoundSettings.playerPosition.position + new Vector3(0f, size.y * 0.5f, 0f), size);

	}			

}
