using UnityEngine;

/// <summary>
/// The battle's accessory button (in the battle prefab, Prefabs/Battle/Battle), hidden without an accessory.
/// Its enter state plays as the battle starts; then it fills over fillTime seconds of running
/// battle. A tap when full, or ForceActivateAccessory, uses the accessory: the battle waits while
/// the accessory's battle item plays on its target (the item ends the wait).
/// </summary>
public class AccessoryBattleButton : MonoBehaviour
{
	[SerializeField] private tk2dBaseSprite _backingFillSprite;
	[SerializeField] private FillSprite _fillSprite;
	[SerializeField] private tk2dSprite _accessorySprite;
	[SerializeField] private tk2dUIItem _uiItem;
	[SerializeField] private Animator _animator;
	[SerializeField] private float _fillTime = 10f;

	public tk2dBaseSprite backingFillSprite { get { return _backingFillSprite; } }
	public tk2dUIItem uiItem { get { return _uiItem; } }

	private int _accessoryUid = -1;
	public int accessoryUid { get { return _accessoryUid; } }
	public float currentFillAmount { get; private set; }
	public bool entered { get; private set; }

	private AccessoryItemDefinition accessory;

	public void SetAccessory(int uid)
	{
		_accessoryUid = uid;
		gameObject.SetActive(uid >= 0);
		if(uid < 0)
			return;
		accessory = (AccessoryItemDefinition)GameManager.instance.itemDatabase.GetItem(uid);
		_accessorySprite.SetSprite(accessory.name);
		_uiItem.OnClick += HandleClick;
		_animator.Play("enter", 0, 0f);
	}

	/// <summary>
	/// The enter state's event at its end.
	/// </summary>
	private void OnEnterComplete()
	{
		entered = true;
	}

	void Update()
	{
		BattleController battle = BattleController.instance;
		if(!entered || !battle.isBattleRunning || battle.waiting)
			return;
		currentFillAmount = Mathf.Min(1f, currentFillAmount + Time.deltaTime / _fillTime);
		_fillSprite.fill = currentFillAmount;
	}

	private void HandleClick()
	{
		if(currentFillAmount >= 1f && !BattleController.instance.waiting)
			ForceActivateAccessory();
	}

	public void ForceActivateAccessory()
	{
		BattleController battle = BattleController.instance;
		currentFillAmount = _fillSprite.fill = 0f;
		// An accessory without a battle item has nothing to play: the battle goes on.
		if(string.IsNullOrEmpty(accessory.battleItemPath))
		{
			battle.ForceEndWaiting();
			return;
		}
		battle.ForceStartWaiting();
		BattleCharacter target = accessory.targetsOwnSide ? battle.playerCharacter : battle.enemyCharacter;
		AccessoryBattleItem item = ObjectPool.GetObjectFromResource<AccessoryBattleItem>(accessory.battleItemPath, target.transform.position, false);
		item.targetCharacter = target;
		item.gameObject.SetActive(true);
	}
}
