using UnityEngine;

/// <summary>
/// The damage one use of an ability deals to its target. Its parts can still be changed before it
/// is applied (Character.IncomingDamage).
/// </summary>
public class DamageResult
{
	public Character target;
	public int damage;
	/// <summary>
	/// Half the damage again when the user's class beats the target's: Brawn beats Tech, Tech
	/// Mystic, Mystic Speed and Speed Brawn.
	/// </summary>
	public int classBonusDamage;
	/// <summary>
	/// Half the damage again on a lucky hit: the user's luck is its chance in percent.
	/// </summary>
	public int luckBonusDamage;

	public int totalDamage
	{
		get { return damage + classBonusDamage + luckBonusDamage; }
	}

	public DamageResult(Character user, Character target, AbilityData ability)
	{
		this.target = target;
		damage = Mathf.RoundToInt(user.attack * ability.power / 100f);
		CharacterClass userClass = user.characterDefinition.characterClass;
		if(userClass != CharacterClass.None && (int)target.characterDefinition.characterClass == (int)userClass % 4 + 1)
			classBonusDamage = damage / 2;
		if(Random.Range(0, 100) < user.characterDefinition.luck)
			luckBonusDamage = damage / 2;
	}
}
