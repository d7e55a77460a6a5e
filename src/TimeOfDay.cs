/// <summary>
/// The two halves of the city's day, as told by the Communicator's clock.
/// </summary>
public enum TimeOfDay
{
	Day,
	Night,
}
