using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Every character (figure) of the game, by uid (Resources/Databases/CharacterDatabase)
/// </summary>
public class CharacterDatabase : ScriptableObject
{
	[SerializeField]
	private List<CharacterDefinition> _characters = new List<CharacterDefinition>();

	/// <summary>
	/// The character with the uid, or null when there is none
	/// </summary>
	public CharacterDefinition GetCharacter(int uid)
	{
		return _characters.Find(x => x != null && x.uid == uid);
	}

	/// <summary>
	/// A random character among those the filter accepts, or null when it accepts none
	/// </summary>
	public CharacterDefinition GetRandomCharacter(Predicate<CharacterDefinition> filter)
	{
		var valid = _characters.FindAll(x => x != null && filter(x));

		if (valid.Count == 0)
		{
			return null;
		}

		return valid[UnityEngine.Random.Range(0, valid.Count)];
	}
}
