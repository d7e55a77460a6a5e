using System;
using UnityEngine;

/// <summary>
/// Sits on an animator's GameObject and raises EventTriggered for each animation event the
/// animator sends to it (the events' function name is TriggerEvent).
/// </summary>
public class AnimatorEventListener : MonoBehaviour
{
	public event Action<AnimationEvent> EventTriggered;

	public void TriggerEvent(AnimationEvent animationEvent)
	{
		if(EventTriggered != null)
		{
			EventTriggered(animationEvent);
		}
	}
}
