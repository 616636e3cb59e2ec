/*
 * Keeps match statistics and capped experience in EncryptedPrefs. Per-opponent counts use keys of
 * the form opponentID plus "_total", "_wins" or "_losses", next to a global "total_matches". Every
 * getter reads the same keys and returns 0 when a key is absent.
 */
using UnityEngine;

public class PlayerSaveData
{
	public const uint maxXp = 1000;

	/// <summary>
	/// A first win against "kilowog" sets kilowog_total to 1 and kilowog_wins to 1, adds one to
	/// total_matches, and then adds the XP.
	/// </summary>
	public static void SetMatchResultAgainst(string opponentID, bool playerWon, uint xp)
	{
		// These methods were designed to only be called once after each fight
		
		int total = EncryptedPrefs.GetInt(opponentID + "_total", 0);
		total ++;
		EncryptedPrefs.Set(opponentID + "_total", total);
		
		int all_total = EncryptedPrefs.GetInt("total_matches", 0);
		all_total ++;
		EncryptedPrefs.Set("total_matches", all_total);
		
		if (playerWon)
		{
			int wins = EncryptedPrefs.GetInt(opponentID + "_wins", 0);
			wins ++;
			EncryptedPrefs.Set(opponentID + "_wins", wins);
		}
		else
		{
			int losses = EncryptedPrefs.GetInt(opponentID + "_losses", 0);
			losses ++;
			EncryptedPrefs.Set(opponentID + "_losses", losses);
		}

		AddXP(xp);
	}

	public static void AddXP(uint xp)
	{
		uint old = EncryptedPrefs.GetUInt("xp", 0);
		// Capped at maxXp, so 900 plus 300 stores 1000. It is stored as text, while the counters
		// are stored as ints.
		EncryptedPrefs.Set("xp", min(old + xp, maxXp).ToString());
	}

	private static uint min(uint a, uint b) { return a < b ? a : b; }

	/// <summary>
	/// Stays between 0 and 1 under the cap, for example 250 / 1000 = 0.25.
	/// </summary>
	public static float xpFraction { get { return (float)EncryptedPrefs.GetUInt("xp", 0) / (float)maxXp; } }
	public static uint totalXp { get { return EncryptedPrefs.GetUInt("xp", 0); } }

	public static int GetTotalMatches() { return EncryptedPrefs.GetInt("total_matches", 0); }
	public static int GetMatchesAgainst(string opponentID) { return EncryptedPrefs.GetInt(opponentID + "_total", 0); }
	public static int GetWinsAgainst(string opponentID) { return EncryptedPrefs.GetInt(opponentID + "_wins", 0); }
	public static int GetLossesAgains(string opponentID) { return EncryptedPrefs.GetInt(opponentID + "_losses", 0); }

	public static void ClearMatchStatistics()
	{
		EncryptedPrefs.Set("total_matches", 0);
		// Only these three opponent IDs are reset; counts under any other ID are kept.
		string [] characters = {"sinestro", "kilowog", "hammond"};
		foreach(string character in characters)
		{
			EncryptedPrefs.Set(character + "_wins", 0);
			EncryptedPrefs.Set(character + "_losses", 0);
			EncryptedPrefs.Set(character + "_total", 0);
		}
	}

	public static void ClearAll()
	{
		ClearMatchStatistics();
		// XP is reset only here, not by ClearMatchStatistics.
		EncryptedPrefs.Set("xp", 0);
	}
}
