/// <summary>
/// Raised through the EventMessenger when the player interacts with (taps) an NPC on the city map
/// </summary>
public class NPCEntityInteractEvent
{
	private CityEntityNPC _npcEntity;
	/// <summary>
	/// The NPC entity that was interacted with
	/// </summary>
	public CityEntityNPC npcEntity
	{
		get { return _npcEntity; }
	}

	public NPCEntityInteractEvent(CityEntityNPC npcEntity)
	{
		_npcEntity = npcEntity;
	}
}
