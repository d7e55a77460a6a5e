/// <summary>
/// The city character's identity, as a flag set so that a city entity state can accept several.
/// Unity's "Everything" (~None) sets every bit.
/// </summary>
[System.Flags]
public enum CityCharacterType
{
	None = 0,
	Robin = 1 << 0,
	BeastBoy = 1 << 1,
	Raven = 1 << 2,
	Starfire = 1 << 3,
	Cyborg = 1 << 4,
}
