/// <summary>
/// The player's two currencies: coins and rainbow coins.
/// </summary>
public enum CurrencyType
{
	Coins,
	RainbowCoins,
}
