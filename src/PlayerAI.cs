using UnityEngine;

/// <summary>
/// Plays a side by itself: while enabled, each time its action meter has been idle for thinkTime
/// seconds of a running battle, it starts one of the side's abilities at random.
/// </summary>
[RequireComponent(typeof(ActionMeter))]
public class PlayerAI : MonoBehaviour
{
	public bool isEnabled = true;

	[SerializeField] private float _thinkTime = 1f;

	private ActionMeter actionMeter;
	private float idleTime;

	void Awake()
	{
		actionMeter = GetComponent<ActionMeter>();
	}

	void Update()
	{
		BattleController battle = BattleController.instance;
		if(!isEnabled || actionMeter.isBusy || !battle.isBattleRunning || battle.waiting)
			return;

		idleTime += Time.deltaTime;
		if(idleTime < _thinkTime)
			return;
		idleTime = 0f;

		AbilityButton[] buttons = System.Array.FindAll(actionMeter.abilityButtons, x => x.abilityData != null);
		if(buttons.Length > 0)
			actionMeter.StartAbility(buttons[Random.Range(0, buttons.Length)]);
	}
}
