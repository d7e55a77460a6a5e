using UnityEngine;

/// <summary>
/// One of a side's ability buttons: a tap starts its ability on the side's action meter. It shows
/// only while it holds an ability.
/// </summary>
public class AbilityButton : MonoBehaviour
{
	[SerializeField] private ActionMeter _actionMeter;
	[SerializeField] private tk2dUIItem _uiItem;

	public AbilityData abilityData { get; private set; }

	void OnEnable()
	{
		_uiItem.OnClick += HandleClick;
	}

	void OnDisable()
	{
		_uiItem.OnClick -= HandleClick;
	}

	void HandleClick()
	{
		_actionMeter.StartAbility(this);
	}

	public void SetAbility(AbilityData ability)
	{
		abilityData = ability;
		gameObject.SetActive(ability != null);
	}
}
