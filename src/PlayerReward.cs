using System;

/// <summary>
/// A reward given to the player (by a city entity event or a mission).
/// </summary>
[Serializable]
public class PlayerReward
{
	public PlayerRewardType type;
	/// <summary>
	/// The currency of a Currency reward.
	/// </summary>
	public CurrencyType currencyType;
	/// <summary>
	/// How much currency, or how many items.
	/// </summary>
	public int amount;
	/// <summary>
	/// The item of an Item reward; -1 is no item.
	/// </summary>
	public int itemUID = -1;
	/// <summary>
	/// The figure of a Figure reward.
	/// </summary>
	public CharacterRewardData figure;
}
