using System;

/// <summary>
/// The player's record of a news flash that has started: the city clock time
/// (Communicator.GetCurrentTime) it started at, and whether it has ended.
/// </summary>
[Serializable]
public class NewsFlashData
{
	public int uid;
	public float timeActive;
	public bool completed;
}
