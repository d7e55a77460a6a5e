using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The data daily missions are rolled from (Resources/DailyMissionConfig): the setups of each
/// mission type, and the NPCs, tags and characters the generator may pick.
/// </summary>
public class DailyMissionConfig : ScriptableObject
{
	/// <summary>
	/// Rolls missions at random instead of from the date-based seed
	/// </summary>
	public bool totallyRandom;

	/// <summary>
	/// Days added to today's date when seeding the generator
	/// </summary>
	public int debugDaysOffset;

	/// <summary>
	/// Tags a figure condition or a figure buy goal can ask for
	/// </summary>
	public List<string> validFigTags = new List<string>();

	/// <summary>
	/// Tags of the NPCs a DefeatNPCType mission can ask for
	/// </summary>
	public List<string> validNPCTags = new List<string>();

	/// <summary>
	/// Characters never picked for a condition or an opponent
	/// </summary>
	public List<int> excludeCharacterUids = new List<int>();

	/// <summary>
	/// Guids of the NPCs a mission can name
	/// </summary>
	[SerializeField]
	private List<string> _validNPCs = new List<string>();

	[SerializeField]
	private List<DailyMissionSetup> _setups = new List<DailyMissionSetup>();

	/// <summary>
	/// One of the setups of the type, drawn from the generator's sequence, or null when the type
	/// has none
	/// </summary>
	public DailyMissionSetup GetRandomSetupByType(DailyMissionType type)
	{
		var setups = _setups.FindAll(x => x.type == type);

		if (setups.Count == 0)
		{
			return null;
		}

		return setups[Random.Range(0, setups.Count)];
	}

	/// <summary>
	/// The guids of every NPC a mission can name
	/// </summary>
	public List<string> GetAllValidNPCs()
	{
		return _validNPCs;
	}
}
