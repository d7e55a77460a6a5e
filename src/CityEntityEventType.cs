/// <summary>
/// What a city entity event does (see CityEntityEventConfig).
/// </summary>
public enum CityEntityEventType
{
	UnityEvent,
	Conversation,
	OpenShop,
	TransitionScene,
	ActivateMission,
	TargetMessage,
	SetTrigger,
	GiveRewards,
	AdjustPathNode,
	PlaySound,
	OpenPvPBattle,
}
