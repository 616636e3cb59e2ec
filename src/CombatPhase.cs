/*
 * Runs one round of a two-fighter match. Initialize advances the round, clears leftover
 * constructs, spawns fresh player and enemy objects and points the shadow system at them;
 * OnActivate then gives both fighters their controls. When a character reports defeat through
 * OnCharacterDefeated, the phase records the winner and loser, adds to a victory tally and takes
 * the controls away. A coroutine then shows a translated result text before marking the phase
 * completed. The static instance and the inProgress and finished flags let other code reach the
 * current phase and wait for combat to begin.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CombatPhase : LevelPhase {
	
	public static bool finished = false;
	
	protected bool _roundFinished = false;
	
	public bool isTrainingMatch = true;
	
	public static CombatPhase instance;

	protected int playerVictories = 0;
	protected int enemyVictories = 0;
	private RoundSettings rounds;
	
	protected GameObject _player = null;
	protected GameObject _enemy = null;
	
	protected Transform _playerTrans;
	protected Transform _enemyTrans;
	
	protected GameObject _roundWinner = null;
	protected GameObject _roundLoser = null;
	
	public static bool inProgress = false;
	
	private Music music;
	
	public string victoryID = "victory";
	public string lostID = "lost";
	
	public Texture2D finishedText;
	
	public float finishMatchAfterSeconds = 3f;
	
	protected Transform origStartPositions;

	//Properties
	public bool roundFinished
	{
		get { return _roundFinished; }
	}
	
	public GameObject player
	{
		get { return _player; }
	}
	
	public GameObject enemy
	{
		get { return _enemy; }
	}
	
	public Transform playerTrans {
		get {
			if(_playerTrans == null) {
				_playerTrans = _player.transform;
			}
			return _playerTrans;
		}
	}
	
	public Transform enemyTrans {
		get {
			if(_enemyTrans == null) {
				_enemyTrans = _enemy.transform;
			}
			return _enemyTrans;
		}
	}
	
	public GameObject roundWinner
	{
		get { return _roundWinner; }
	}
	
	public GameObject roundLoser
	{
		get { return _roundLoser; }
	}
	
	public List<Character> characters {
		get {
			List<Character> chars = new List<Character>();
			chars.Add(_player.GetComponent<Character>());
			chars.Add(_enemy.GetComponent<Character>());
			return chars;
		}
	}
	
	/// <summary>
	/// A side wins the match once its victories exceed half of maxRounds under integer division.
	/// With maxRounds 3 the threshold is 1, so two wins decide it; with 4 it is 2, so three are
	/// needed. The property is null while neither side has reached the threshold.
	/// </summary>
	public GameObject matchWinner
	{
		get {
			if(playerVictories > rounds.maxRounds / 2)
				return _player;
			if(enemyVictories > rounds.maxRounds / 2)
				return _enemy;
			return null;
		}
	}
	
	void Awake () {
		
		rounds = GameObject.FindWithTag("RoundSettings").GetComponent<RoundSettings> ();
		
		instance = this;
		
	}
	
	/// <summary>
	/// The coroutine loops only while both fighter fields are null, so it ends as soon as either
	/// one is set.
	/// </summary>
	public Coroutine WaitForFighters() {
		return StartCoroutine("WaitForFightersImpl");
	}
	
	private IEnumerator WaitForFightersImpl() {
		while(_player == null && _enemy == null)
			yield return null;
	}
	
	/// <summary>
	/// NextRound runs before SpawnFighters because the spawn positions are read for the current
	/// round, and the flags are cleared last.
	/// </summary>
	public override void Initialize() {
	
		rounds.NextRound();
		
		RemoveAllConstructsAndCameras();
		
		SpawnFighters();
		
		CharacterShadowSystem shadowSystem = GameObject.FindWithTag("CharacterShadows").GetComponent<CharacterShadowSystem>();
		shadowSystem.playerShadow.target = _player;
		shadowSystem.enemyShadow.target = _enemy;
		
		CombatPhase.inProgress = false;
		CombatPhase.finished = false;
		_roundFinished = false;
	}
	
	private void SpawnFighters() {
		if(_enemy != null)
			Utils.SafeDestroy(_enemy);
		
		if(_player != null)
			Utils.SafeDestroy(_player);
		
		Transform playerTrans = rounds.GetPlayerPositionForRound();
		_player = (GameObject) Object.Instantiate(rounds.playerPrefab, playerTrans.position, playerTrans.rotation);
		
		Transform enemyTrans = rounds.GetEnemyPositionForRound();
		_enemy = (GameObject) Object.Instantiate(rounds.enemyPrefab, enemyTrans.position, enemyTrans.rotation);
		
	}
	
	/// <summary>
	/// Setting inProgress here lets coroutines polling in Wait finish on their next frame.
	/// </summary>
	public override void OnActivate() {
		foreach( Character chr in characters )
			chr.SetControls(true, this);
		
		CombatPhase.inProgress = true;
	}
	
	public static Coroutine WaitUntilCombatStarts() {
		if(instance != null)
			return instance.StartCoroutine(instance.Wait());
		return null;
	}
	
	public void OnCharacterDefeated(GameObject defeatedCharacter) {
		
		_roundLoser = defeatedCharacter;
		_roundWinner = _roundLoser.GetComponent<Character>().enemy;
		
		// The text ID always comes from the enemy's Character: its defeat text when the player
		// wins and its victory text when the enemy wins. If the winner matches neither fighter, no
		// tally changes and the text ID stays empty.
		Character tmp = enemy.GetComponent<Character>();
		
		_roundFinished = true;
		
		string textID = string.Empty;
		
		if(roundWinner == _player) {
			playerVictories++;
			textID = tmp.defeatTextID;
		}
		
		if(roundWinner == _enemy) {
			enemyVictories++;
			textID = tmp.victoryTextID;
		}
		
		player.GetComponent<Character>().SetControls(false, this);
		enemy.GetComponent<Character>().SetControls(false, this);
		
		StartCoroutine("WaitAndFinishMatch", textID);
	}
	
	private void RemoveAllConstructsAndCameras() {
		GameObject[] constructs = GameObject.FindGameObjectsWithTag("Construct");
		
		// With no constructs the method returns before it searches for construct cameras, so
		// cameras are only removed after at least one construct was found.
		if(constructs.Length == 0)
			return;
		
		foreach(GameObject construct in constructs)
			Utils.SafeDestroy(construct);
		
		GameObject[] constructCameras = GameObject.FindGameObjectsWithTag("ConstructCamera");
		
		if(constructCameras.Length == 0)
			return;
		
		foreach(GameObject constructCamera in constructCameras) {
			ConstructCamera camera = constructCamera.GetComponentInChildren<ConstructCamera>();
			camera.ManualRemove();
		}
		
	}
	
	private IEnumerator Wait() {
		while(!CombatPhase.inProgress)
			yield return null;
	}
	
	private void OnDisable() {
		CombatPhase.inProgress = false;
		CombatPhase.finished = false;
	}
	
	private IEnumerator WaitAndFinishMatch(string txt) {
		
		CombatPhase.inProgress = false;
		
		Translator translator = Localization.GetTranslator("localization");
		yield return Localization.WaitForTranslator();
		GameObject go = GameObject.FindWithTag("TextGenerator");
		TextGenerator textgen = go.GetComponent<TextGenerator>();
		
		finishedText = textgen.GetText(translator.Translate(txt), 30, new Vector2(3f, -3f));
		
		// The text stays up for finishMatchAfterSeconds. Setting completed then runs LevelPhase's
		// completion chain.
		yield return new WaitForSeconds(finishMatchAfterSeconds);
		
		_roundFinished = false;
		finishedText = null;
		completed = true;
	}
	
}
