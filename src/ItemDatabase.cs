using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Every item of the game, by uid (Resources/Databases/ItemDatabase)
/// </summary>
public class ItemDatabase : ScriptableObject
{
	[SerializeField]
	private List<ItemDefinition> _items = new List<ItemDefinition>();

	public List<ItemDefinition> items
	{
		get { return _items; }
	}

	/// <summary>
	/// The item with the uid, or null when there is none
	/// </summary>
	public ItemDefinition GetItem(int uid)
	{
		return _items.Find(x => x != null && x.uid == uid);
	}
}
