using System;
using System.Collections.Generic;

/// <summary>
/// A figure of the game as the character database defines it.
/// </summary>
[Serializable]
public class CharacterDefinition
{
	public int uid;
	public List<string> tags = new List<string>();
	/// <summary>
	/// The localization key of the character's name (sheets NPCS, FIGS).
	/// </summary>
	public string characterNameKey;
	public string characterName
	{
		get { return Language.Get(characterNameKey, "NPCS,FIGS"); }
	}
	/// <summary>
	/// Whether the character is released in the game.
	/// </summary>
	public bool isActive;
	/// <summary>
	/// Whether the character can fight in battles.
	/// </summary>
	public bool canUseInBattle;
	// Battle stats at level 1.
	public CharacterClass characterClass;
	public int hitPoints;
	public int attack;
	/// <summary>
	/// The chance of a lucky hit, in percent.
	/// </summary>
	public int luck;
	public AbilityData[] abilities = new AbilityData[0];
}
