/// <summary>
/// What a side mission asks of the player beyond its conversation: nothing more (None), to find
/// its item on the city map (Find), or to go to the mailbox (Mailbox).
/// </summary>
public enum MissionSideType
{
	None,
	Find,
	Mailbox,
}
