/// <summary>
/// Main missions carry the story; side missions are offered by NPCs and marked over them until taken;
/// the daily mission is rolled each day by the DailyMissionManager.
/// </summary>
public enum MissionType
{
	Main,
	Side,
	Daily,
}
