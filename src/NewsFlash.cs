using System;

/// <summary>
/// A news flash of the communicator database. It starts when the city clock reaches startTime and
/// ends durationTime seconds later; while it runs, the NPC whose first shop button opens
/// targetShopUID shows the news flash icon, with a countdown when showTimer is set.
/// </summary>
[Serializable]
public class NewsFlash
{
	public int uid;
	public int targetShopUID;
	public bool showTimer;
	public float startTime;
	public float durationTime;
}
