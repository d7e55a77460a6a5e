using System;
using UnityEngine;

[Serializable]
public class NPCSpawnGroup
{
	public string name;
	public TimeOfDay timeOfDay;
	public NPCSpawnPoint[] spawnPoints;

	/// <summary>
	/// Looks through the spawn points to find the NPC Spawn Point that uses the given NPC Entity
	/// </summary>
	/// <param name="npcEntity"></param>
	/// <returns></returns>
	public NPCSpawnPoint GetSpawnPointForNPCEntity(CityEntityNPC npcEntity)
	{
		// Compares by reference, not by equality. Returns the first match, or null when none
		// matches.
		for(int i = 0, limit = this.spawnPoints.Length; i < limit; ++i)
		{
			if(object.ReferenceEquals(this.spawnPoints[i].npcEntity, npcEntity))
			{
				return this.spawnPoints[i];
			}
		}
		return null;
	}
}
