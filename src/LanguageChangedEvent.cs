/// <summary>
/// Raised through the EventMessenger after the game's language has changed
/// </summary>
public class LanguageChangedEvent
{
}
