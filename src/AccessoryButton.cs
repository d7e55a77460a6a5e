using UnityEngine;

/// <summary>
/// An accessory of the pre-battle's accessory bar (Prefabs/GUI/AccessoryButton).
/// </summary>
public class AccessoryButton : MonoBehaviour
{
	[SerializeField] private tk2dSprite _accessorySprite;
	[SerializeField] private tk2dUIItem _uiItem;

	public tk2dSprite accessorySprite { get { return _accessorySprite; } }
	public tk2dUIItem uiItem { get { return _uiItem; } }
}
