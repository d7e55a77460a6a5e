using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// What an accessory plays on its target in battle. Its animation's events come through the
/// AnimatorEventListener: addDrone brings the item's drone to the target; complete sends the drone
/// away and ends the battle's wait, and the item goes back to the pool once its animations stop.
/// </summary>
public class AccessoryBattleItem : MonoBehaviour
{
	public BattleCharacter targetCharacter;

	[SerializeField] private AnimatorEventListener _eventListener;
	[SerializeField] private string _dronePath;

	private Drone drone;

	protected virtual void OnEnable()
	{
		_eventListener.EventTriggered += HandleEventTriggered;
	}

	protected virtual void OnDisable()
	{
		_eventListener.EventTriggered -= HandleEventTriggered;
	}

	protected virtual void HandleEventTriggered(AnimationEvent evt)
	{
		if(evt.stringParameter == "addDrone")
		{
			drone = ObjectPool.GetObjectFromResource<Drone>(_dronePath, targetCharacter.transform.position);
		}
		else if(evt.stringParameter == "complete")
		{
			if(drone != null)
				drone.Leave();
			BattleController.instance.ForceEndWaiting();
			StartCoroutine(PoolWhenDone());
		}
	}

	private IEnumerator PoolWhenDone()
	{
		while(Array.Exists(GetComponentsInChildren<Animator>(), x => x.IsPlaying()))
			yield return null;
		// A frame more, for what waits on the same animations.
		yield return null;
		// Left in the battle scene, so it goes with it: its Start hooks that battle only.
		ObjectPool.PoolObject(gameObject, false);
	}
}
