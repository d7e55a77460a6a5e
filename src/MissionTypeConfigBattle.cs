/// <summary>
/// The goal of a battle mission: one NPC by guid, or a number of NPCs by tag
/// </summary>
[System.Serializable]
public class MissionTypeConfigBattle
{
	public enum TargetType
	{
		/// <summary>
		/// The NPC whose guid is npcGuid
		/// </summary>
		DefeatNPC,
		/// <summary>
		/// Any NPC that carries npcTag
		/// </summary>
		DefeatNPCTag
	}

	public TargetType targetType;

	public string npcGuid;

	public string npcTag;

	/// <summary>
	/// How many wins the mission needs
	/// </summary>
	public int count;
}
