using UnityEngine;

/// <summary>
/// The tower page that lists the player's accessories.
/// </summary>
public class AccessorySelect : MonoBehaviour
{
	public AccessoryPageController accessoryPageController;
}
