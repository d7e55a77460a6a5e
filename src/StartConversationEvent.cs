/// <summary>
/// Raised through the EventMessenger to show a conversation on the city map; the CityController
/// shows it as any other.
/// </summary>
public class StartConversationEvent
{
	private Conversation _conversation;
	/// <summary>
	/// The conversation to show
	/// </summary>
	public Conversation conversation
	{
		get { return _conversation; }
	}

	public StartConversationEvent(Conversation conversation)
	{
		_conversation = conversation;
	}
}
