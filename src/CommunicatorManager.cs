using System.Collections;
using UnityEngine;

/// <summary>
/// Moves the player's missions along: progress toward their goal, completion, and the collection
/// of their rewards.
/// </summary>
public class CommunicatorManager : MonoBehaviour
{
	public static CommunicatorManager instance { get; private set; }

	void Awake()
	{
		instance = this;
	}

	/// <summary>
	/// Completes an active mission; one set to autoCollect gives its rewards at once.
	/// </summary>
	public void CompleteMission(int missionUID)
	{
		Mission mission = GameManager.instance.communicatorDatabase.GetMission(missionUID);
		Player.instance.CompleteMission(missionUID, mission != null && mission.autoCollect);
	}

	/// <summary>
	/// Gives a completed mission's rewards to the player, which ends the mission. Nothing happens
	/// for a mission that is not completed or whose rewards were already given.
	/// </summary>
	public IEnumerator CollectReward(int missionUID)
	{
		MissionData missionData = Player.instance.GetMissionData(missionUID);
		if(missionData == null || !missionData.completed)
			yield break;

		Player.instance.CollectMissionReward(missionUID);
	}

	/// <summary>
	/// Adds amount to a mission's progress and completes it once the progress reaches its goal.
	/// </summary>
	public void UpdateMission(MissionData missionData, int amount)
	{
		if(missionData.completed)
			return;
		Player.instance.AddMissionProgress(missionData.uid, amount);

		Mission mission = GameManager.instance.communicatorDatabase.GetMission(missionData.uid);
		if(mission != null && missionData.progress >= mission.goal)
			CompleteMission(missionData.uid);
	}
}
