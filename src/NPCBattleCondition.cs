using System;

/// <summary>
/// One requirement the player must meet before battling an NPC.
/// </summary>
[Serializable]
public class NPCBattleCondition
{
}
