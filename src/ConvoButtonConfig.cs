using System;

/// <summary>
/// A button an NPC's conversation offers; a Shop button opens the shop with shopUID.
/// </summary>
[Serializable]
public class ConvoButtonConfig
{
	public ConvoButtonType type;
	public int shopUID = -1;
}
