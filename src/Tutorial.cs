using System.Collections;
using UnityEngine;

/// <summary>
/// A tutorial: a data asset (its inspector fields are the bubble offsets) holding the steps it
/// plays. TutorialManager plays it once isGameStateValid holds, one step at a time, each step as a
/// coroutine from PlayTutorial, and calls CleanUp after the last one. A step counts as done by its
/// name, so a step another tutorial has already played is skipped here.
/// </summary>
public abstract class Tutorial : ScriptableObject
{
	/// <summary>
	/// The steps, in the order PlayTutorial takes their indices.
	/// </summary>
	public abstract TutorialStep[] tutorialSteps { get; set; }

	/// <summary>
	/// True when the game is in a state this tutorial can start from. Polled by TutorialManager
	/// while the tutorial still has steps to play and nothing else is playing.
	/// </summary>
	public abstract bool isGameStateValid { get; }

	/// <summary>
	/// The sequence of the step at stepIndex, run as a coroutine on TutorialManager. The step is
	/// done when it ends.
	/// </summary>
	public abstract IEnumerator PlayTutorial(int stepIndex);

	/// <summary>
	/// Called once the tutorial's last step has ended.
	/// </summary>
	public abstract void CleanUp();
}
