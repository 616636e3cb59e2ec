/*
 * Pairs a Person with an integer score that cannot change after construction.
 */
using UnityEngine;

public class ScoreEntry
{
	private int _score;
	private Person _player;

	public ScoreEntry(Person player, int score)
	{
		_player = player;
		_score = score;
	}

	public int score { get { return _score; } }
	public Person player { get { return _player; } }
}
