using UnityEngine;

/// <summary>
/// Yield instruction that waits for the next tap anywhere on the screen. A tap in the frame the
/// wait was made in (the one that ended the wait before it) does not count.
/// </summary>
public class WaitForTap : CustomYieldInstruction
{
	private int startFrame;

	public WaitForTap()
	{
		startFrame = Time.frameCount;
	}

	public override bool keepWaiting
	{
		get
		{
			return Time.frameCount == startFrame || !Input.GetMouseButtonDown(0);
		}
	}
}
