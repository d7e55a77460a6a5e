using System;
using TMPro;
using UnityEngine;

/// <summary>
/// One of the player's mod chips in the mod chip selector. Pressed is raised when it is pressed.
/// </summary>
public class ModChipSelectPortrait : MonoBehaviour
{
	public tk2dUIItem uiItem;
	public TextMeshPro nameText;

	public event Action<ModChipSelectPortrait> Pressed;

	public ModChipDefinition modChip { get; private set; }

	void Awake()
	{
		uiItem.OnDown += () => { if(Pressed != null) Pressed(this); };
	}

	public void Init(ModChipDefinition modChip)
	{
		this.modChip = modChip;
		nameText.text = Language.Get(modChip.itemNameKey, "CHIPS");
	}
}
