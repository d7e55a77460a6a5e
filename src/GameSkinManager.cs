using System;
using UnityEngine;

/// <summary>
/// The game's look follows the character the player chose. A skin is named after its character
/// (the upper-case character name, e.g. "RAVEN") and lists the sprite each skinned sprite shows
/// with it. Changing the skin also makes that character the city character, so everything that
/// depends on the character type follows.
/// </summary>
public class GameSkinManager : MonoBehaviour
{
	[Serializable]
	public class SkinnedSprite
	{
		public tk2dBaseSprite sprite;
		public string spriteName;
	}

	[Serializable]
	public class GameSkin
	{
		public string name;
		public SkinnedSprite[] sprites;
	}

	public static GameSkinManager instance { get; private set; }

	[SerializeField] private GameSkin[] _skins = new GameSkin[0];

	void Awake()
	{
		// It lives across scene loads, with the other managers.
		instance = this;
		DontDestroyOnLoad(gameObject);
	}

	/// <summary>
	/// Applies the skin of the named character and makes it the city character. A name that is no
	/// character changes nothing.
	/// </summary>
	public void ChangeGameSkin(string skinName)
	{
		CityCharacterType characterType;
		if(!Enum.TryParse(skinName, true, out characterType) || !Enum.IsDefined(typeof(CityCharacterType), characterType) || characterType == CityCharacterType.None)
		{
			Debug.LogWarning("No character for game skin " + skinName);
			return;
		}

		GameSkin skin = Array.Find(_skins, x => x != null && x.name == skinName);
		if(skin != null)
		{
			for(int i = 0; i < skin.sprites.Length; ++i)
			{
				skin.sprites[i].sprite.SetSprite(skin.sprites[i].spriteName);
			}
		}

		CityCharacter.characterType = characterType;
	}
}
