using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Picks the accessory taken into battle. The open button opens the bar (BarOpened once its open
/// state has played), which holds a button per equipped accessory; a pick chooses that accessory
/// and closes the bar. The open button closes it without a pick only while allowNonEquipExit.
/// </summary>
public class AccessorySelectorBar : MonoBehaviour
{
	private const string BUTTON_PATH = "Prefabs/GUI/AccessoryButton";

	public tk2dSprite accessorySelectedSprite;
	public tk2dUIItem barOpenBtn;
	public bool allowNonEquipExit = true;

	[SerializeField] private GameObject _panel;	// The open bar, holding the buttons.
	[SerializeField] private Animator _animator;
	[SerializeField] private float _buttonSpacing = 120f;

	public event Action BarOpened;

	public List<AccessoryButton> accessoryButtons { get; private set; }
	public AccessoryItemDefinition selectedAccessory { get; private set; }

	void Start()
	{
		barOpenBtn.OnClick += OpenOrClose;
		accessoryButtons = new List<AccessoryButton>();
		foreach(AccessoryItemDefinition accessory in Player.instance.activeAccessories)
		{
			AccessoryItemDefinition picked = accessory;
			AccessoryButton button = ObjectPool.GetObjectFromResource<AccessoryButton>(BUTTON_PATH);
			button.transform.SetParent(_panel.transform, false);
			button.transform.localPosition = new Vector3(accessoryButtons.Count * _buttonSpacing, 0f);
			button.accessorySprite.SetSprite(picked.name);
			button.uiItem.OnClick += () => Pick(picked);
			accessoryButtons.Add(button);
		}
	}

	private void OpenOrClose()
	{
		if(!_panel.activeSelf)
		{
			_panel.SetActive(true);
			_animator.Play("open", 0, 0f);
		}
		else if(allowNonEquipExit)
		{
			_panel.SetActive(false);
		}
	}

	/// <summary>
	/// The open state's event at its end.
	/// </summary>
	private void OnBarOpenComplete()
	{
		if(BarOpened != null)
			BarOpened();
	}

	private void Pick(AccessoryItemDefinition accessory)
	{
		selectedAccessory = accessory;
		accessorySelectedSprite.SetSprite(accessory.name);
		_panel.SetActive(false);
	}
}
