using UnityEngine;

/// <summary>
/// The sign over a shop's door on the city map.
/// </summary>
public class CityShopSign : MonoBehaviour
{
	/// <summary>
	/// What the sign shows.
	/// </summary>
	public enum State
	{
		Closed,
		Open,
	}
}
