/// <summary>
/// What sets off a city entity event.
/// </summary>
public enum CityEntityEventTriggerType
{
	StateStart,
	Tap,
}
