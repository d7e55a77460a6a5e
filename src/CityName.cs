/// <summary>
/// The cities the map can be
/// </summary>
public enum CityName
{
	JumpCity,
	Gotham,
	Metropolis
}
