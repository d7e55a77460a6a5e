/*
 * Keeps the player's active character from dying during this battle tutorial. After the intro
 * ends, it hooks the damage and update events of whichever character is in play, and it moves
 * those hooks whenever a character is swapped out or in. Hits on a character at low health, or
 * hits that would empty its hit points, have their damage fields cleared. The enemy's PlayerAI is
 * turned off while only one party member is alive and low. All hooks are removed when the battle
 * ends.
 */
using UnityEngine;
using System.Collections;

public class Tutorial_Battle_Part2 : Tutorial
{
	TutorialStep[] _tutorialSteps = new TutorialStep[] 
	{
		new TutorialStep("Battle Tutorial Part 2"),
	};

	private BattleController battleController;
	/// <summary>
	/// Fraction of hit points used by both the damage guard and the AI toggle.
	/// </summary>
	private const float LOW_HEALTH_THRESHOLD = 0.2f;

	public override IEnumerator PlayTutorial (int stepIndex)
	{
		battleController = BattleController.instance;
		battleController.pauseScreen.showHomeButton = false;

		// Wait until battle is running (the intro is finished).
		yield return new WaitUntil(() => battleController.isBattleRunning);

		battleController.CharacterSwappedOut += HandleCharacterSwappedOut;
		battleController.CharacterSwappedIn += HandleCharacterSwappedIn;
		// The swap-in event only fires on later swaps, so the character already in play is hooked
		// by hand.
		HandleCharacterSwappedIn(battleController.playerCharacter.character);
		BattleObjectManager.instance.spawnChanceTofu = 1;
		battleController.BattleEnded += HandleBattleEnded;
	}

	void HandleBattleEnded()
	{
		battleController.BattleEnded -= HandleBattleEnded;
		battleController.CharacterSwappedOut -= HandleCharacterSwappedOut;
		battleController.CharacterSwappedIn -= HandleCharacterSwappedIn;
		// The swap handlers are already detached at this point, so the character still in play is
		// unhooked directly.
		HandleCharacterSwappedOut(battleController.playerCharacter.character);
	}

	void HandleCharacterSwappedOut(Character character)
	{
		character.IncomingDamage -= HandleCharacterIncomingDamage;
		character.UpdatedCharacter -= HandlePlayerCharacterUpdated;
	}

	void HandleCharacterSwappedIn(Character character)
	{
		character.IncomingDamage += HandleCharacterIncomingDamage;
		character.UpdatedCharacter += HandlePlayerCharacterUpdated;
	}

	void HandleCharacterIncomingDamage(DamageResult damageResult)
	{
		if(damageResult.target == null)
		{
			return;
		}

		// Example: a target with 100 hit points at ratio 0.5 takes a hit whose totalDamage is 120.
		// The second test holds, so the hit is cleared. At a ratio of 0.2 or below, every hit is
		// cleared.
		if(damageResult.target.hitPointsRatio <= LOW_HEALTH_THRESHOLD || damageResult.totalDamage >= damageResult.target.hitPoints)
		{
			damageResult.damage = 0;
			damageResult.classBonusDamage = 0;
			damageResult.luckBonusDamage = 0;
		}
	}

	void HandlePlayerCharacterUpdated (Character character)
	{
		// The enemy AI is stopped only while the last living member is at or below the threshold.
		// Any other update turns it back on.
		if(battleController.numAliveInPlayerParty == 1 && character.hitPointsRatio <= LOW_HEALTH_THRESHOLD)
		{
			battleController.enemyActionMeter.GetComponent<PlayerAI> ().isEnabled = false;
		}
		else
		{
			battleController.enemyActionMeter.GetComponent<PlayerAI> ().isEnabled = true;
		}
	}

	public override void CleanUp ()
	{
	}
		
	#region implemented abstract members of Tutorial

	public override TutorialStep[] tutorialSteps 	{
		get 		{
			return _tutorialSteps;
		}
		set 		{
			_tutorialSteps = value;
		}
	}

	public override bool isGameStateValid		{
		get 		{
			return BattleController.instance != null;
		}
	}

	#endregion
}
