using UnityEngine;

/// <summary>
/// Shortcuts for the state an Animator is playing on its base layer.
/// </summary>
public static class AnimatorExtensions
{
	/// <summary>
	/// True while the current state has not reached its end. A looping state never ends, so it
	/// counts as playing; a disabled animator does not play.
	/// </summary>
	public static bool IsPlaying(this Animator animator)
	{
		if(!animator.isActiveAndEnabled)
			return false;
		AnimatorStateInfo info = animator.GetCurrentAnimatorStateInfo(0);
		return info.loop || info.normalizedTime < 1f;
	}

	/// <summary>
	/// How far through the current state the animator is, from 0 (start) to 1 (end); for a looping
	/// state, how far through its current loop.
	/// </summary>
	public static float NormalizedTime(this Animator animator)
	{
		AnimatorStateInfo info = animator.GetCurrentAnimatorStateInfo(0);
		return info.loop ? info.normalizedTime % 1f : Mathf.Clamp01(info.normalizedTime);
	}
}
