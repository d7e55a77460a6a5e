using System;

/// <summary>
/// A mission of the communicator database.
/// </summary>
[Serializable]
public class Mission
{
	public int uid;
	public MissionType type;
	/// <summary>
	/// The text the missions list shows for the mission.
	/// </summary>
	public string description;
	/// <summary>
	/// What the mission asks at the mailbox or on the map, besides its type.
	/// </summary>
	public MissionSideType sideType;
	/// <summary>
	/// The item a Find mission's quest items stand for; -1 is no item.
	/// </summary>
	public int itemToCollectUID = -1;
	/// <summary>
	/// The progress (MissionData.progress) at which the mission completes, e.g. the items to find.
	/// </summary>
	public int goal = 1;
	/// <summary>
	/// Whether the rewards are given as soon as the mission completes, rather than collected later.
	/// </summary>
	public bool autoCollect;
	public PlayerReward[] rewards = new PlayerReward[0];
	public MissionMailboxConfig mailboxConfig = new MissionMailboxConfig();
}
