using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Runs a battle: the player's party against the opponent party of the battle configuration
/// StartBattle was given, one fighter of each on the field at a time. After the intro the battle
/// runs; a fighter at no hit points is swapped for the next one alive of its party (the battle
/// waits meanwhile), and the battle ends when a side has none left.
/// </summary>
public class BattleController : MonoBehaviour
{
	public const string BATTLE_SCENE = "Battle";

	public static BattleController instance { get; private set; }

	private static BattleConfiguration battleConfig;

	[SerializeField] private BattleCharacter _playerCharacter;
	[SerializeField] private BattleCharacter _enemyCharacter;
	[SerializeField] private ActionMeter _playerActionMeter;
	[SerializeField] private ActionMeter _enemyActionMeter;
	[SerializeField] private PauseScreen _pauseScreen;
	[SerializeField] private tk2dCamera _playerBattleCamera;
	[SerializeField] private tk2dCamera _enemyBattleCamera;
	[SerializeField] private AccessoryBattleButton _playerAccessoryButton;
	[SerializeField] private float _introTime = 1f;	// The fighters entering, before the battle runs.
	[SerializeField] private float _swapTime = 1f;		// A fallen fighter leaving and the next entering.

	public BattleCharacter playerCharacter { get { return _playerCharacter; } }
	public BattleCharacter enemyCharacter { get { return _enemyCharacter; } }
	public ActionMeter playerActionMeter { get { return _playerActionMeter; } }
	public ActionMeter enemyActionMeter { get { return _enemyActionMeter; } }
	public PauseScreen pauseScreen { get { return _pauseScreen; } }
	public tk2dCamera playerBattleCamera { get { return _playerBattleCamera; } }
	public tk2dCamera enemyBattleCamera { get { return _enemyBattleCamera; } }
	public AccessoryBattleButton playerAccessoryButton { get { return _playerAccessoryButton; } }

	public event Action WaitingStarted;
	public event Action WaitingEnded;
	public event Action BattleEnded;
	/// <summary>
	/// Raised with the player's figure that leaves the field, and the one that comes in.
	/// </summary>
	public event Action<Character> CharacterSwappedOut;
	public event Action<Character> CharacterSwappedIn;

	public bool battleStarted { get; private set; }
	public bool isBattleRunning { get; private set; }

	private List<Character> playerParty;
	private List<Character> enemyParty;
	private bool forcedWaiting;
	private int swapsGoing;
	private bool wasWaiting;

	/// <summary>
	/// True while the battle is held: during a swap, or between ForceStartWaiting and
	/// ForceEndWaiting.
	/// </summary>
	public bool waiting
	{
		get { return forcedWaiting || swapsGoing > 0; }
	}

	public int numAliveInPlayerParty
	{
		get { return playerParty.FindAll(x => x.hitPoints > 0).Count; }
	}

	/// <summary>
	/// Loads the battle scene for a battle against the configuration's figures.
	/// </summary>
	public static void StartBattle(BattleConfiguration config)
	{
		battleConfig = config;
		LoadingScreenCover.LoadScene(BATTLE_SCENE);
	}

	void Awake()
	{
		instance = this;
	}

	IEnumerator Start()
	{
		playerParty = Player.instance.activeParty;
		enemyParty = new List<Character>();
		foreach(TournamentRoundFigureData figure in battleConfig.figures)
			enemyParty.Add(new Character(GameManager.instance.characterDatabase.GetCharacter(figure.characterUID), figure.level, figure.shinyRank));
		foreach(Character character in playerParty.Concat(enemyParty))
		{
			character.ResetHitPoints();
			character.UpdatedCharacter += HandleCharacterUpdated;
		}
		_playerActionMeter.SetCharacter(playerParty[0]);
		_enemyActionMeter.SetCharacter(enemyParty[0]);
		_playerAccessoryButton.SetAccessory(battleConfig.equippedAccessoryUID);
		battleStarted = true;

		yield return new WaitForSeconds(_introTime);
		isBattleRunning = true;
	}

	void OnDestroy()
	{
		if(playerParty != null)
			StopListening();
	}

	public void ForceStartWaiting()
	{
		forcedWaiting = true;
		CheckWaiting();
	}

	public void ForceEndWaiting()
	{
		forcedWaiting = false;
		CheckWaiting();
	}

	private void CheckWaiting()
	{
		if(waiting == wasWaiting)
			return;
		wasWaiting = waiting;
		Action handler = wasWaiting ? WaitingStarted : WaitingEnded;
		if(handler != null)
			handler();
	}

	private void HandleCharacterUpdated(Character character)
	{
		if(character.hitPoints <= 0 && isBattleRunning)
			StartCoroutine(Swap(character));
	}

	private IEnumerator Swap(Character fallen)
	{
		bool isPlayer = playerParty.Contains(fallen);
		ActionMeter meter = isPlayer ? _playerActionMeter : _enemyActionMeter;
		Character next = (isPlayer ? playerParty : enemyParty).Find(x => x.hitPoints > 0);
		meter.Stop();
		if(next == null)
		{
			EndBattle();
			yield break;
		}

		++swapsGoing;
		CheckWaiting();
		if(isPlayer && CharacterSwappedOut != null)
			CharacterSwappedOut(fallen);
		yield return new WaitForSeconds(_swapTime);
		meter.SetCharacter(next);
		if(isPlayer && CharacterSwappedIn != null)
			CharacterSwappedIn(next);
		--swapsGoing;
		CheckWaiting();
	}

	private void EndBattle()
	{
		isBattleRunning = false;
		StopListening();
		_playerActionMeter.Stop();
		_enemyActionMeter.Stop();
		if(BattleEnded != null)
			BattleEnded();
	}

	private void StopListening()
	{
		foreach(Character character in playerParty.Concat(enemyParty))
			character.UpdatedCharacter -= HandleCharacterUpdated;
	}
}
