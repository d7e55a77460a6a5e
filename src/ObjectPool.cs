using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Keeps instances of Resources prefabs for reuse. GetObjectFromResource hands out a pooled
/// instance of the prefab at that path, or instantiates a new one when none is free, and
/// PoolObject takes an instance back. Pooled instances are kept inactive under one holder that
/// lives across scene loads.
/// </summary>
public static class ObjectPool
{
	// Free instances by resource path.
	private static Dictionary<string, List<GameObject>> pooled = new Dictionary<string, List<GameObject>>();
	// The resource path each instance handed out was made from.
	private static Dictionary<GameObject, string> resourcePaths = new Dictionary<GameObject, string>();
	private static Transform _holder;

	private static Transform holder
	{
		get
		{
			// A destroyed holder reads as null, so a new one is made.
			if(_holder == null)
			{
				GameObject holderGO = new GameObject("ObjectPool");
				Object.DontDestroyOnLoad(holderGO);
				_holder = holderGO.transform;
			}
			return _holder;
		}
	}

	/// <summary>
	/// An instance of the prefab at resourcePath, placed at position. It is active unless setActive
	/// is false. Null (and an error) when there is no such prefab.
	/// </summary>
	public static GameObject GetObjectFromResource(string resourcePath, Vector3 position = default(Vector3), bool setActive = true)
	{
		GameObject obj = null;
		List<GameObject> free;
		if(pooled.TryGetValue(resourcePath, out free))
		{
			// Instances destroyed while pooled (or with the holder) are dropped.
			while(obj == null && free.Count > 0)
			{
				obj = free[free.Count - 1];
				free.RemoveAt(free.Count - 1);
			}
		}

		if(obj == null)
		{
			GameObject prefab = Resources.Load<GameObject>(resourcePath);
			if(prefab == null)
			{
				Debug.LogError("ObjectPool: no prefab at Resources path " + resourcePath);
				return null;
			}
			obj = Object.Instantiate(prefab, position, prefab.transform.rotation);
			obj.name = prefab.name;
			resourcePaths[obj] = resourcePath;
		}
		else
		{
			obj.transform.SetParent(null, false);
			obj.transform.position = position;
		}

		obj.SetActive(setActive);
		return obj;
	}

	/// <summary>
	/// The component T of an instance of the prefab at resourcePath (see the GameObject form).
	/// Null when there is no such prefab or it has no T.
	/// </summary>
	public static T GetObjectFromResource<T>(string resourcePath, Vector3 position = default(Vector3), bool setActive = true) where T : Component
	{
		GameObject obj = GetObjectFromResource(resourcePath, position, setActive);
		return obj != null ? obj.GetComponent<T>() : null;
	}

	/// <summary>
	/// Takes an instance back: its IPoolable components reset, and it is deactivated. With
	/// moveToPool it also leaves its parent for the pool's holder, so it no longer goes with that
	/// parent; without, it stays where it is. An object that was not made by the pool is only
	/// deactivated.
	/// </summary>
	public static void PoolObject(GameObject obj, bool moveToPool = true)
	{
		if(obj == null)
			return;

		foreach(IPoolable poolable in obj.GetComponents<IPoolable>())
		{
			poolable.ResetObject();
		}

		obj.SetActive(false);

		string resourcePath;
		if(resourcePaths.TryGetValue(obj, out resourcePath))
		{
			if(moveToPool)
			{
				obj.transform.SetParent(holder, false);
			}

			List<GameObject> free;
			if(!pooled.TryGetValue(resourcePath, out free))
			{
				free = new List<GameObject>();
				pooled[resourcePath] = free;
			}
			if(!free.Contains(obj))
			{
				free.Add(obj);
			}
		}
	}
}
