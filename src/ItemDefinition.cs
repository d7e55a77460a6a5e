using UnityEngine;

/// <summary>
/// An item of the item database
/// </summary>
public class ItemDefinition : ScriptableObject
{
	public int uid;

	/// <summary>
	/// The localization key of the item's name
	/// </summary>
	public string itemNameKey;
}
