using System;
using UnityEngine;

/// <summary>
/// The steps of the game's tutorials, each kept in the save once complete. Completing a step
/// raises StepComplete, so the city can follow the tutorial's progress.
/// </summary>
public class CoreGameTutorial : MonoBehaviour
{
	private const string SAVE_PREFIX = "TutorialStep_";

	/// <summary>
	/// One value a tutorial step, named after the step's name without spaces or signs.
	/// </summary>
	public enum Step
	{
		FirstCast,
		FirstChannel,
		FirstTofu,
		BattleTutorialPart2,
		EnhanceFigureCityStep,
		EnhanceFigTower,
		EquipNewModChip,
		ModChipTowerEquip,
		CustomizeAbilities,
		AccessoryTowerEquip,
		AccessoryPreBattleEquipAndUsage,
		AccessoryBattleHowToCharge,
		AccessoryBattleUseAt100,
	}

	public static CoreGameTutorial instance { get; private set; }

	public event Action<Step> StepComplete;

	void Awake()
	{
		// One lives across scene loads, so a step finished outside the city is recorded and raised
		// too; a scene that makes another keeps the first.
		if(instance != null && instance != this)
		{
			Destroy(this);
			return;
		}
		instance = this;
		DontDestroyOnLoad(gameObject);
	}

	public static bool IsTutorialStepComplete(Step step)
	{
		return SaveUtility.GetInt(SAVE_PREFIX + step, 0) != 0;
	}

	/// <summary>
	/// Records the step as complete; a step already complete raises nothing.
	/// </summary>
	public void CompleteStep(Step step)
	{
		if(IsTutorialStepComplete(step))
			return;
		SaveUtility.SetInt(SAVE_PREFIX + step, 1);
		if(StepComplete != null)
			StepComplete(step);
	}
}
