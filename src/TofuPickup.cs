using UnityEngine;

/// <summary>
/// A pickup of the battlefield (Prefabs/Battle/TofuPickup): a tap collects it and it goes back to
/// the pool.
/// </summary>
public class TofuPickup : MonoBehaviour
{
	[SerializeField] private tk2dUIItem _uiItem;

	public tk2dUIItem uiItem { get { return _uiItem; } }

	/// <summary>
	/// True once tapped, until the pickup is spawned again.
	/// </summary>
	public bool collected { get; private set; }

	void OnEnable()
	{
		collected = false;
		_uiItem.OnClick += Collect;
	}

	void OnDisable()
	{
		_uiItem.OnClick -= Collect;
	}

	private void Collect()
	{
		collected = true;
		ObjectPool.PoolObject(gameObject);
	}
}
