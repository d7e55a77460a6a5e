/// <summary>
/// What a PlayerReward gives: currency, an item, or a figure.
/// </summary>
public enum PlayerRewardType
{
	Currency,
	Item,
	Figure,
}
