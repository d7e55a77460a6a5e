using UnityEngine;

/// <summary>
/// A place on the city map where an NPC entity stands when its spawn group is in use.
/// </summary>
public class NPCSpawnPoint : MonoBehaviour
{
	public CityEntityNPC npcEntity;
}
