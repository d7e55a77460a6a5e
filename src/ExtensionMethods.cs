using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Shortcuts on lists and GameObjects.
/// </summary>
public static class ExtensionMethods
{
	/// <summary>
	/// Removes the last element of the list and returns it. The list must not be empty.
	/// </summary>
	public static T Pop<T>(this List<T> list)
	{
		int last = list.Count - 1;
		T item = list[last];
		list.RemoveAt(last);
		return item;
	}

	/// <summary>
	/// The last element of the list, left in it. The list must not be empty.
	/// </summary>
	public static T GetLastItem<T>(this List<T> list)
	{
		return list[list.Count - 1];
	}

	/// <summary>
	/// Puts the GameObject and everything under it on the layer.
	/// </summary>
	public static void SetLayerRecursively(this GameObject gameObject, int layer)
	{
		gameObject.layer = layer;
		foreach(Transform child in gameObject.transform)
		{
			child.gameObject.SetLayerRecursively(layer);
		}
	}
}
