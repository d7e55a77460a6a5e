using UnityEngine;

/// <summary>
/// A whole-number range set in the inspector; both ends are included
/// </summary>
[System.Serializable]
public class RangedInt
{
	public int min;

	public int max;

	/// <summary>
	/// A random value from min to max, both included
	/// </summary>
	public int GetRandomValue()
	{
		return Random.Range(min, max + 1);
	}

	/// <summary>
	/// The value at t (0 gives min, 1 gives max), rounded to the nearest whole number
	/// </summary>
	public int GetInterpolatedValue(float t)
	{
		return Mathf.RoundToInt(Mathf.Lerp(min, max, t));
	}
}
