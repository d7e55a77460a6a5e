using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Every NPC of the city, by guid (Resources/Databases/NPCDatabase).
/// </summary>
public class NPCDatabase : ScriptableObject
{
	[SerializeField]
	private List<NPCDefinition> _npcs = new List<NPCDefinition>();

	/// <summary>
	/// The NPC with the guid, or null when there is none.
	/// </summary>
	public NPCDefinition GetNPCDef(string guid)
	{
		return _npcs.Find(x => x.guid == guid);
	}
}
