using System;
using TMPro;
using UnityEngine;

/// <summary>
/// One figure in a PageController. Tapped is raised when it is tapped.
/// </summary>
public class CharacterSelectPortrait : MonoBehaviour
{
	public tk2dUIItem uiItem;
	public TextMeshPro nameText;

	public event Action<CharacterSelectPortrait> Tapped;

	public Character character { get; private set; }

	void Awake()
	{
		uiItem.OnClick += () => { if(Tapped != null) Tapped(this); };
	}

	public void Init(Character character)
	{
		this.character = character;
		nameText.text = character.characterDefinition.characterName;
	}
}
