using UnityEngine;

/// <summary>
/// A float range set in the inspector; GetRandomValue draws a value between minValue and maxValue.
/// </summary>
[System.Serializable]
public struct RangedFloat
{
	public float minValue;
	public float maxValue;

	public float GetRandomValue()
	{
		return Random.Range(minValue, maxValue);
	}
}
