using System;
using UnityEngine;

/// <summary>
/// The panel where the player reorders a figure's abilities: each ability is a button on a drop
/// slot. Pressing a button drags it (DragStarted) and highlights the slot under it; releasing it
/// over a free unlocked slot moves it there, else it goes back. A slot is locked below its unlock
/// level. Factory reset puts every ability back on its first slot.
/// </summary>
public class AbilityCustomization : MonoBehaviour
{
	[SerializeField] private int[] _slotUnlockLevels;	// The figure level each slot opens at.
	[SerializeField] private AbilityCustomizationDropSlot _slotTemplate;	// The first slot; the others are its copies.
	[SerializeField] private AbilityCustomizationAbilityButton _buttonTemplate;	// The same for the buttons, one a slot.
	[SerializeField] private float _slotSpacing = 100f;
	[SerializeField] private tk2dUIItem _closeButton;
	[SerializeField] private tk2dUIItem _factoryResetButton;

	public event Action<AbilityCustomizationAbilityButton> DragStarted;

	public AbilityCustomizationDropSlot[] dropSlots { get; private set; }

	private AbilityCustomizationAbilityButton[] buttons;
	private AbilityData[] abilities = new AbilityData[0];
	private AbilityCustomizationAbilityButton dragged;
	private AbilityCustomizationDropSlot highlighted;

	void Awake()
	{
		_closeButton.OnClick += () => gameObject.SetActive(false);
		_factoryResetButton.OnClick += FactoryReset;
		dropSlots = new AbilityCustomizationDropSlot[_slotUnlockLevels.Length];
		buttons = new AbilityCustomizationAbilityButton[dropSlots.Length];
		string slotName = _slotTemplate.name, buttonName = _buttonTemplate.name;
		for(int i = 0; i < dropSlots.Length; i++)
		{
			dropSlots[i] = i == 0 ? _slotTemplate : Instantiate(_slotTemplate, transform);
			dropSlots[i].transform.localPosition += new Vector3(_slotSpacing * i, 0f, 0f);
			AbilityCustomizationAbilityButton b = buttons[i] = i == 0 ? _buttonTemplate : Instantiate(_buttonTemplate, transform);
			dropSlots[i].name = slotName + i;
			b.name = buttonName + i;
			b.uiItem.OnDown += () => StartDrag(b);
			b.uiItem.OnRelease += () => Drop(b);
		}
	}

	public void Show(Character character)
	{
		gameObject.SetActive(true);
		abilities = character.characterDefinition.abilities;
		for(int i = 0; i < dropSlots.Length; i++)
		{
			dropSlots[i].character = character;
			dropSlots[i].isLocked = character.level < _slotUnlockLevels[i];
		}
		FactoryReset();
	}

	void FactoryReset()
	{
		for(int i = 0; i < dropSlots.Length; i++)
		{
			AbilityCustomizationAbilityButton button = buttons[i];
			bool used = i < abilities.Length;
			button.gameObject.SetActive(used);
			if(used)
			{
				button.abilityData = abilities[i];
				button.position = button.originalPosition = i;
				button.transform.position = dropSlots[i].transform.position;
			}
			dropSlots[i].button = used ? button : null;
		}
	}

	public void SetCloseButtonInteractive(bool interactive)
	{
		_closeButton.enabled = interactive;
	}

	public void SetFactoryResetInteractive(bool interactive)
	{
		_factoryResetButton.enabled = interactive;
	}

	void StartDrag(AbilityCustomizationAbilityButton button)
	{
		dragged = button;
		if(DragStarted != null)
			DragStarted(button);
	}

	void Update()
	{
		if(dragged == null)
			return;
		Vector3 point = PointerPosition();
		dragged.transform.position = new Vector3(point.x, point.y, dragged.transform.position.z);
		Highlight(SlotAt(point));
	}

	void Drop(AbilityCustomizationAbilityButton button)
	{
		if(dragged != button)
			return;
		dragged = null;
		Highlight(null);
		AbilityCustomizationDropSlot slot = SlotAt(PointerPosition());
		if(slot != null && slot.button == null && !slot.isLocked)
		{
			dropSlots[button.position].button = null;
			button.position = Array.IndexOf(dropSlots, slot);
			slot.button = button;
		}
		button.transform.position = dropSlots[button.position].transform.position;
	}

	void Highlight(AbilityCustomizationDropSlot slot)
	{
		if(highlighted == slot)
			return;
		if(highlighted != null)
			highlighted.isHighlighted = false;
		highlighted = slot;
		if(slot != null)
			slot.isHighlighted = true;
	}

	// The slot whose collider is under the point; a locked empty slot has its collider off.
	AbilityCustomizationDropSlot SlotAt(Vector3 point)
	{
		return Array.Find(dropSlots, slot => slot.boxCollider2D.enabled && slot.boxCollider2D.OverlapPoint(point));
	}

	Vector3 PointerPosition()
	{
		return gameObject.GetCameraRenderingObject().ScreenToWorldPoint(Input.mousePosition);
	}
}
