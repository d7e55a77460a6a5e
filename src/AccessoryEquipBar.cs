using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The bar of the accessories the player has equipped, one a slot, filled each time it shows.
/// </summary>
public class AccessoryEquipBar : MonoBehaviour
{
	public tk2dSprite backgroundSprite;
	[SerializeField] private tk2dSprite[] _slots;

	void OnEnable()
	{
		List<AccessoryItemDefinition> equipped = Player.instance.activeAccessories;
		for(int i = 0; i < _slots.Length; i++)
		{
			_slots[i].gameObject.SetActive(i < equipped.Count);
			if(i < equipped.Count)
				_slots[i].SetSprite(equipped[i].name);
		}
	}

	public void SetGrayedOut(bool grayedOut)
	{
		backgroundSprite.color = grayedOut ? Color.gray : Color.white;
	}
}
