using System;
using System.Collections.Generic;

/// <summary>
/// A mission the player has taken and whose rewards are not yet collected, as kept in the save.
/// </summary>
[Serializable]
public class MissionData
{
	public int uid;
	/// <summary>
	/// Completed, with its rewards still to collect (a collected mission is no longer active).
	/// </summary>
	public bool completed;
	/// <summary>
	/// Progress toward the mission's goal.
	/// </summary>
	public int progress;
	/// <summary>
	/// The guids of the quest items collected for this mission.
	/// </summary>
	public List<string> collectedGUIDs = new List<string>();
}
