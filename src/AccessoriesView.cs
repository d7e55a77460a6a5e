using UnityEngine;

/// <summary>
/// The tower page that shows one accessory. Equip puts it on the player and goes back to the list.
/// </summary>
public class AccessoriesView : MonoBehaviour
{
	public tk2dUIItem equipButton;
	public tk2dSprite equipArrowSprite;
	[SerializeField] private tk2dSprite _accessorySprite;

	private AccessoryItemDefinition accessory;

	void Awake()
	{
		equipButton.OnClick += Equip;
	}

	public void Show(AccessoryItemDefinition accessory)
	{
		this.accessory = accessory;
		_accessorySprite.SetSprite(accessory.name);
	}

	void Equip()
	{
		Player.instance.EquipAccessory(accessory);
		TitanTowerController.instance.ShowPage("accessorySelect", true);
	}
}
