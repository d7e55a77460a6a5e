using System;
using UnityEngine;

/// <summary>
/// One of the player's accessories in the accessory list. Tapped is raised when it is tapped.
/// </summary>
public class AccessorySelectPortrait : MonoBehaviour
{
	public tk2dUIItem uiItem;
	public tk2dSprite portraitSprite;

	public event Action<AccessorySelectPortrait> Tapped;

	public AccessoryItemDefinition accessory { get; private set; }

	void Awake()
	{
		uiItem.OnClick += () => { if(Tapped != null) Tapped(this); };
	}

	public void Init(AccessoryItemDefinition accessory)
	{
		this.accessory = accessory;
		portraitSprite.SetSprite(accessory.name);
	}
}
