using UnityEngine;

/// <summary>
/// An ability a figure uses in battle (Resources/Abilities). A cast charges for castTime and is
/// used once; an ability with a channelTime channels: it is used once a second while it lasts.
/// </summary>
public class AbilityData : ScriptableObject
{
	public float castTime = 1f;

	/// <summary>
	/// Seconds the ability channels for; 0 makes it a cast.
	/// </summary>
	public float channelTime;

	/// <summary>
	/// Damage of each use, in percent of the user's attack.
	/// </summary>
	public int power = 100;

	public AbilityType type;
	public StatusEffectName statusEffect;
	public StatusEffectName secondaryStatusEffect;
	public ActionMeterEffect actionMeterEffect;
	/// <summary>
	/// The effect's strength (a TeamStatBuff's stat change: above 0 a buff, else a debuff).
	/// </summary>
	public RangedInt rangedIntValue1 = new RangedInt();
}
