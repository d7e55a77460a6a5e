/// <summary>
/// The status effects an ability can apply; None for an ability without one.
/// </summary>
public enum StatusEffectName
{
	None,
	ActionMeterSpeedModifier,
	ProtectionBubble,
	Smokescreen,
	Cute,
	KnockedOut,
	AbilityBlocker,
	Immunity,
	Cuteness,
	HealAndBuffBlocker,
	AmplifyDamage,
	ActionMeterFreeze,
	Flight,
	ActionMeterElectrify,
	Root,
	AttackMinion,
	Counterattack,
	ActionMeterDisabler,
	AttackDrone,
	Poison,
	RemoteBomb,
	BuffDropper,
	ActionMeterFiller,
	ActionMeterDepleter,
	HealOverTime,
	TeamStatBuff,
}
