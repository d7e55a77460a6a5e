using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The AEController of animations made of tk2d sprites, which can be tinted as a whole (by the
/// day/night card).
/// </summary>
public class AEControllerTk2d : AEController
{
	private Queue<string> _queue = new Queue<string>();

	/// <summary>
	/// Plays the clip named clipName when the current clip (and any clip queued before it) ends.
	/// A looping clip never ends, so nothing queued after it plays.
	/// </summary>
	public void AddToQueue(string clipName)
	{
		_queue.Enqueue(clipName);
	}

	void Update()
	{
		if(_queue.Count > 0 && !animator.isPlaying)
		{
			Play(_queue.Dequeue());
		}
	}

	/// <summary>
	/// Tints every sprite of the animation.
	/// </summary>
	public Color color
	{
		set { animator.color = value; }
	}
}
