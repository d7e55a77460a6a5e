using System;

/// <summary>
/// One step of a tutorial. Its name is what is kept in the save once it is done, and what matches
/// it with the same step in another tutorial and with CoreGameTutorial's Step.
/// </summary>
[Serializable]
public class TutorialStep
{
	public string name;

	public TutorialStep(string name)
	{
		this.name = name;
	}
}
