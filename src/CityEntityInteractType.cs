/// <summary>
/// What tapping a city entity does (see CityEntityInteractConfig).
/// </summary>
public enum CityEntityInteractType
{
	Conversation,
	OpenShop,
	TransitionScene,
	UnityEvent,
	OpenPvPBattle,
}
