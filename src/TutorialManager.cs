using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

/// <summary>
/// Plays the game's tutorials (the shipped TutorialDatabase) one at a time: the first tutorial in
/// the list that has a step not yet done and whose isGameStateValid holds plays those steps one
/// after the other, each as a coroutine on this manager, then its CleanUp. A step is done by its
/// name, whichever tutorial played it, and is kept in the save; finishing one completes
/// CoreGameTutorial's Step of the same name. No tutorial starts while the loading cover swaps
/// scenes. The manager lives across scene loads, so a tutorial can lead from one scene into
/// another.
/// </summary>
public class TutorialManager : MonoBehaviour
{
	private const string DATABASE_PATH = "Databases/TutorialDatabase";
	private const string STEP_SAVE_PREFIX = "TutorialStepDone_";

	public static TutorialManager instance { get; private set; }

	[SerializeField]
	private List<Tutorial> _tutorials = new List<Tutorial>();

	private Tutorial currentTutorial;	// The tutorial playing, or null.

	void Awake()
	{
		// A scene that makes another manager keeps the first.
		if(instance != null && instance != this)
		{
			Destroy(gameObject);
			return;
		}
		instance = this;
		DontDestroyOnLoad(gameObject);

		_tutorials = new List<Tutorial>(Resources.Load<TutorialDatabase>(DATABASE_PATH).tutorials);
	}

	void Update()
	{
		// One at a time, and none while the loading cover is swapping scenes.
		if(currentTutorial != null || !LoadingScreenCover.allowInit)
			return;

		foreach(Tutorial tutorial in _tutorials)
		{
			if(!IsTutorialComplete(tutorial) && tutorial.isGameStateValid)
			{
				StartCoroutine(PlayTutorialSequence(tutorial));
				return;
			}
		}
	}

	private IEnumerator PlayTutorialSequence(Tutorial tutorial)
	{
		currentTutorial = tutorial;
		TutorialStep[] steps = tutorial.tutorialSteps;
		for(int i = 0; i < steps.Length; ++i)
		{
			// Played already, here or by another tutorial with the same step.
			if(IsStepComplete(steps[i].name))
				continue;

			yield return StartCoroutine(tutorial.PlayTutorial(i));
			CompleteStep(steps[i].name);
		}
		tutorial.CleanUp();
		currentTutorial = null;
	}

	private static bool IsTutorialComplete(Tutorial tutorial)
	{
		foreach(TutorialStep step in tutorial.tutorialSteps)
		{
			if(!IsStepComplete(step.name))
				return false;
		}
		return true;
	}

	private static bool IsStepComplete(string stepName)
	{
		if(SaveUtility.GetInt(STEP_SAVE_PREFIX + stepName, 0) != 0)
			return true;

		CoreGameTutorial.Step coreStep;
		return TryGetCoreStep(stepName, out coreStep) && CoreGameTutorial.IsTutorialStepComplete(coreStep);
	}

	private static void CompleteStep(string stepName)
	{
		SaveUtility.SetInt(STEP_SAVE_PREFIX + stepName, 1);

		CoreGameTutorial.Step coreStep;
		if(TryGetCoreStep(stepName, out coreStep) && CoreGameTutorial.instance != null)
			CoreGameTutorial.instance.CompleteStep(coreStep);
	}

	/// <summary>
	/// CoreGameTutorial's Step for a step name: the name without spaces or signs, in any case
	/// ("Accessory Battle Use At 100%" is AccessoryBattleUseAt100).
	/// </summary>
	private static bool TryGetCoreStep(string stepName, out CoreGameTutorial.Step coreStep)
	{
		StringBuilder stepValueName = new StringBuilder();
		foreach(char c in stepName)
		{
			if(char.IsLetterOrDigit(c))
				stepValueName.Append(c);
		}

		foreach(CoreGameTutorial.Step value in Enum.GetValues(typeof(CoreGameTutorial.Step)))
		{
			if(string.Equals(value.ToString(), stepValueName.ToString(), StringComparison.OrdinalIgnoreCase))
			{
				coreStep = value;
				return true;
			}
		}
		coreStep = default(CoreGameTutorial.Step);
		return false;
	}
}
