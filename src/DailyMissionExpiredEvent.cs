/// <summary>
/// Raised through the EventMessenger when the daily mission's time runs out
/// </summary>
public class DailyMissionExpiredEvent
{
	private DailyMissionData _dailyMissionData;
	/// <summary>
	/// The mission that expired
	/// </summary>
	public DailyMissionData dailyMissionData
	{
		get { return _dailyMissionData; }
	}

	public DailyMissionExpiredEvent(DailyMissionData dailyMissionData)
	{
		_dailyMissionData = dailyMissionData;
	}
}
