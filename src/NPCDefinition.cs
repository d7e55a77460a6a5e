using System;

/// <summary>
/// An NPC of the NPC database: its names, the prefab of its body on the city map and which way
/// that art faces, and the buttons its conversations offer.
/// </summary>
[Serializable]
public class NPCDefinition
{
	public string guid;
	public string name;
	public string nameKey;
	public string prefabPath;
	public bool prefabFacingLeft;
	public bool prefabPreventFlip;
	public ConvoButtonConfig[] convoButtonConfigs = new ConvoButtonConfig[0];
}
