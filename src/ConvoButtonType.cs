/// <summary>
/// What an NPC's conversation button does.
/// </summary>
public enum ConvoButtonType
{
	Battle,
	Shop,
}
