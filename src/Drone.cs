using System.Collections;
using UnityEngine;

/// <summary>
/// What an accessory's battle item brings to its target. Leave plays its outro, after which it
/// goes back to the pool (its other states loop).
/// </summary>
public class Drone : MonoBehaviour
{
	public Animator animator;

	public virtual void PlayOutro()
	{
		animator.Play("outro");
	}

	public void Leave()
	{
		PlayOutro();
		StartCoroutine(PoolWhenDone());
	}

	private IEnumerator PoolWhenDone()
	{
		while(animator.IsPlaying())
			yield return null;
		ObjectPool.PoolObject(gameObject);
	}
}
