using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The party going into battle, a slot per figure: a tap on a slot puts the next owned figure not
/// in the party in its place.
/// </summary>
public class PreBattleParty : MonoBehaviour
{
	[SerializeField] private tk2dUIItem[] _slots;

	void Start()
	{
		for(int i = 0; i < _slots.Length; ++i)
		{
			int slot = i;
			_slots[i].OnClick += () => Swap(slot);
		}
	}

	/// <summary>
	/// Whether the party can be changed: its slots' buttons, and their look (gray when not).
	/// </summary>
	public void SetInteractive(bool interactive)
	{
		EnableButtons(interactive);
		foreach(tk2dUIItem slot in _slots)
			slot.GetComponent<tk2dSprite>().color = interactive ? Color.white : Color.gray;
	}

	public void EnableButtons(bool enable)
	{
		foreach(tk2dUIItem slot in _slots)
			slot.enabled = enable;
	}

	private void Swap(int slot)
	{
		List<Character> party = Player.instance.activeParty, owned = Player.instance.characters;
		if(slot >= party.Count)
			return;
		for(int i = 1; i < owned.Count; ++i)
		{
			Character next = owned[(owned.IndexOf(party[slot]) + i) % owned.Count];
			if(!party.Contains(next))
			{
				party[slot] = next;
				Player.instance.SetActiveParty(party);
				return;
			}
		}
	}
}
