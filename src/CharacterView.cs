using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

/// <summary>
/// The tower page that shows one of the player's figures. The nav buttons step through the list
/// Init was given; the mod chip button opens the mod chip screen, the customize button the ability
/// customization of the figure.
/// </summary>
public class CharacterView : MonoBehaviour
{
	/// <summary>
	/// A part of the view that takes taps (a stat, the mod chip slot).
	/// </summary>
	[Serializable]
	public class Item
	{
		public tk2dUIItem uiItem;
	}

	[Serializable]
	public class FavoriteButton
	{
		public tk2dUIToggleButton toggleButton;
	}

	/// <summary>
	/// The figure's ability icons.
	/// </summary>
	[Serializable]
	public class Abilities
	{
		public tk2dUIItem[] uiItems;

		public void SetInteractive(bool interactive)
		{
			foreach(tk2dUIItem item in uiItems)
				item.enabled = interactive;
		}
	}

	public CharacterViewButton combineButton;
	public CharacterViewButton modChipButton;
	public CharacterViewButton customizeButton;
	public tk2dUIItem leftNavButton;
	public tk2dUIItem rightNavButton;
	public tk2dUIItem equipButton;
	public tk2dSprite equipArrowSprite;
	public TextMeshPro equipText;
	public tk2dUIItem repaintButton;
	public tk2dUIItem scrapButton;
	public tk2dUIItem viewInLibraryButton;
	public tk2dUIItem classIconButton;
	public FavoriteButton favoriteButton;
	public Item attackStat;
	public Item dodgeStat;
	public Item healthStat;
	public Item luckStat;
	public Item modChipSlot;
	public Abilities abilities;
	public AbilityCustomization abilityCustomization;
	public TextMeshPro nameText;

	private Character character;
	private List<Character> characters;

	void Awake()
	{
		combineButton.uiItem.OnClick += () => TitanTowerController.instance.combineScreen.Init(character);
		modChipButton.uiItem.OnClick += () => TitanTowerController.instance.ShowPage("modChipScreen", true);
		customizeButton.uiItem.OnClick += () => abilityCustomization.Show(character);
		leftNavButton.OnClick += () => Step(-1);
		rightNavButton.OnClick += () => Step(1);
	}

	public void Init(Character character, List<Character> characters, Player player)
	{
		this.character = character;
		this.characters = characters;
		nameText.text = character.characterDefinition.characterName;
	}

	void Step(int direction)
	{
		int index = characters.IndexOf(character) + direction;
		if(index >= 0 && index < characters.Count)
			Init(characters[index], characters, Player.instance);
	}
}
