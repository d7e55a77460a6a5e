using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Spawns pickups on the battlefield while the battle runs: every spawnInterval seconds, one with
/// the chance spawnChanceTofu, at a random point of the spawn area, up to maxObjects at a time.
/// </summary>
public class BattleObjectManager : MonoBehaviour
{
	private const string TOFU_PATH = "Prefabs/Battle/TofuPickup";

	public static BattleObjectManager instance { get; private set; }

	[SerializeField] private float _defaultSpawnChanceTofu = 0.2f;
	[SerializeField] private float _spawnInterval = 1f;
	[SerializeField] private int _maxObjects = 3;
	[SerializeField] private Vector3 _spawnAreaMin;
	[SerializeField] private Vector3 _spawnAreaMax;

	/// <summary>
	/// The chance, 0 to 1, that a spawn roll gives a tofu pickup.
	/// </summary>
	public float spawnChanceTofu;

	private List<GameObject> objects = new List<GameObject>();
	private float timer;

	void Awake()
	{
		instance = this;
		ResetSpawnChances();
	}

	public void ResetSpawnChances()
	{
		spawnChanceTofu = _defaultSpawnChanceTofu;
	}

	/// <summary>
	/// The first pickup showing with a T, or null.
	/// </summary>
	public T GetObject<T>() where T : Component
	{
		List<T> all = GetAllObjects<T>();
		return all.Count > 0 ? all[0] : null;
	}

	/// <summary>
	/// The pickups showing with a T, oldest first.
	/// </summary>
	public List<T> GetAllObjects<T>() where T : Component
	{
		List<T> found = new List<T>();
		foreach(GameObject obj in objects)
		{
			T component = obj != null && obj.activeSelf ? obj.GetComponent<T>() : null;
			if(component != null)
				found.Add(component);
		}
		return found;
	}

	void Update()
	{
		BattleController battle = BattleController.instance;
		if(!battle.isBattleRunning || battle.waiting)
			return;

		timer += Time.deltaTime;
		if(timer < _spawnInterval)
			return;
		timer -= _spawnInterval;

		objects.RemoveAll(x => x == null || !x.activeSelf);
		if(objects.Count >= _maxObjects || Random.value > spawnChanceTofu)
			return;
		Vector3 position = new Vector3(Random.Range(_spawnAreaMin.x, _spawnAreaMax.x), Random.Range(_spawnAreaMin.y, _spawnAreaMax.y), _spawnAreaMin.z);
		GameObject tofu = ObjectPool.GetObjectFromResource(TOFU_PATH, position);
		tofu.transform.SetParent(transform, true);
		objects.Add(tofu);
	}
}
