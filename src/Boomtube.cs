/*
 * Plays the boom tube outro animation when the drone leaves.
 */
using UnityEngine;

public class Boomtube : Drone
{
	public override void PlayOutro()
	{
		animator.Play("motherBox_boomTube_outro");
	}
}
