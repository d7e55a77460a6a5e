using System;

/// <summary>
/// A mission the player has completed, with the city day (Communicator.GetCurrentDay) it was
/// completed on.
/// </summary>
[Serializable]
public class MissionCompletedData
{
	public int uid;
	public int dayCompleted;
}
