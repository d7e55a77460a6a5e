using System;
using UnityEngine;

/// <summary>
/// A figure the player owns. The save keeps its uid, level and shiny rank; the definition comes
/// from the character database.
/// </summary>
[Serializable]
public class Character
{
	[SerializeField]
	private int _uid;

	[SerializeField]
	private int _level;
	public int level
	{
		get { return _level; }
	}

	[SerializeField]
	private int _shinyRank;
	public int shinyRank
	{
		get { return _shinyRank; }
	}

	[SerializeField]
	private int _shininess;
	/// <summary>
	/// Raised by feeding other figures to this one.
	/// </summary>
	public int shininess
	{
		get { return _shininess; }
	}

	public void AddShininess(int amount)
	{
		_shininess += amount;
	}

	[SerializeField]
	private bool _modChipUnlocked;
	/// <summary>
	/// Whether the figure's mod chip slot is open.
	/// </summary>
	public bool modChipUnlocked
	{
		get { return _modChipUnlocked; }
	}

	public CharacterDefinition characterDefinition
	{
		get { return GameManager.instance.characterDatabase.GetCharacter(_uid); }
	}

	// ------- In battle (not saved) --------

	private int _hitPoints;
	public int hitPoints
	{
		get { return _hitPoints; }
	}

	/// <summary>
	/// Hit points and attack grow by a tenth of the definition's for each level above 1.
	/// </summary>
	public int maxHitPoints
	{
		get { return LevelStat(characterDefinition.hitPoints); }
	}

	public int attack
	{
		get { return LevelStat(characterDefinition.attack); }
	}

	public float hitPointsRatio
	{
		get { return (float)_hitPoints / maxHitPoints; }
	}

	/// <summary>
	/// Raised with a hit before it is applied: a handler may still change it.
	/// </summary>
	public event Action<DamageResult> IncomingDamage;
	/// <summary>
	/// Raised after each hit taken.
	/// </summary>
	public event Action<Character> UpdatedCharacter;

	private int LevelStat(int baseValue)
	{
		return Mathf.RoundToInt(baseValue * (1f + 0.1f * (_level - 1)));
	}

	public void ResetHitPoints()
	{
		_hitPoints = maxHitPoints;
	}

	public void TakeDamage(DamageResult damageResult)
	{
		if(IncomingDamage != null)
			IncomingDamage(damageResult);
		_hitPoints = Mathf.Max(0, _hitPoints - damageResult.totalDamage);
		if(UpdatedCharacter != null)
			UpdatedCharacter(this);
	}

	public Character(CharacterDefinition definition, int level, int shinyRank = 0)
	{
		_uid = definition.uid;
		_level = level;
		_shinyRank = shinyRank;
	}
}
