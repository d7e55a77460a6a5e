using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The tutorials the game ships, in the order TutorialManager tries them
/// (Resources/Databases/TutorialDatabase).
/// </summary>
public class TutorialDatabase : ScriptableObject
{
	[SerializeField]
	private List<Tutorial> _tutorials = new List<Tutorial>();

	public List<Tutorial> tutorials
	{
		get { return _tutorials; }
	}
}
