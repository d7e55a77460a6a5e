using UnityEngine;

/// <summary>
/// The tower's bar of the player's squad; its slots take taps while it is interactive.
/// </summary>
public class MySquad : MonoBehaviour
{
	[SerializeField] private tk2dUIItem[] _slots;

	public void SetInteractive(bool interactive)
	{
		foreach(tk2dUIItem slot in _slots)
			slot.enabled = interactive;
	}
}
