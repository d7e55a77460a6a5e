using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The missions and news flashes the communicator knows (Resources/Databases/CommunicatorDatabase).
/// </summary>
public class CommunicatorDatabase : ScriptableObject
{
	[SerializeField]
	private List<Mission> _missions = new List<Mission>();

	[SerializeField]
	private List<NewsFlash> _newsFlashes = new List<NewsFlash>();
	public List<NewsFlash> newsFlashes
	{
		get { return _newsFlashes; }
	}

	/// <summary>
	/// The mission with the uid, or null when there is none.
	/// </summary>
	public Mission GetMission(int uid)
	{
		return _missions.Find(x => x.uid == uid);
	}

	/// <summary>
	/// Puts the daily mission among the missions, as a Daily mission with its uid and description.
	/// A mission of the same uid (yesterday's, or this one again) is replaced.
	/// </summary>
	public void AddDailyMission(DailyMissionData dailyMission)
	{
		_missions.RemoveAll(x => x.uid == dailyMission.uid);
		_missions.Add(new Mission { uid = dailyMission.uid, type = MissionType.Daily, description = dailyMission.description });
	}
}
