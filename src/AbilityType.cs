/// <summary>
/// What an ability does (AbilityData.type): Damage only hits; the others apply the ability's
/// status effect, action meter effect, a dropped buff, or a custom effect.
/// </summary>
public enum AbilityType
{
	Damage,
	StatusEffect,
	ActionMeter,
	DropBuff,
	Custom,
}
