using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// The screen before a battle: the party, the accessory to take along, and Go, which starts the
/// battle StartPreBattle was given. The party's buttons come on once its intro has played.
/// </summary>
public class PreBattleController : MonoBehaviour
{
	public const string PRE_BATTLE_SCENE = "PreBattle";
	private const string CITY_SCENE = "City";

	public static PreBattleController Instance { get; private set; }

	private static BattleConfiguration battleConfig;

	public PreBattleParty preBattleParty;
	public tk2dUIItem exitButton;
	public tk2dSprite exitButtonSprite;
	public AccessorySelectorBar accessorySelectorBar;
	public TeamSelectScreen teamSelectScreen;

	[SerializeField] private float _introTime = 1f;

	public event Action FinishedIntro;

	/// <summary>
	/// Loads the pre-battle screen for a battle against the configuration's figures.
	/// </summary>
	public static void StartPreBattle(BattleConfiguration config)
	{
		battleConfig = config;
		LoadingScreenCover.LoadScene(PRE_BATTLE_SCENE);
	}

	void Awake()
	{
		Instance = this;
	}

	IEnumerator Start()
	{
		exitButton.OnClick += () => LoadingScreenCover.LoadScene(CITY_SCENE);
		teamSelectScreen.goButton.OnClick += Go;
		preBattleParty.EnableButtons(false);
		// The intro plays once the loading cover has let the scene start.
		while(!LoadingScreenCover.allowInit)
			yield return null;
		yield return new WaitForSeconds(_introTime);
		preBattleParty.EnableButtons(true);
		if(FinishedIntro != null)
			FinishedIntro();
	}

	private void Go()
	{
		AccessoryItemDefinition accessory = accessorySelectorBar.selectedAccessory;
		battleConfig.equippedAccessoryUID = accessory != null ? accessory.uid : -1;
		BattleController.StartBattle(battleConfig);
	}
}
