using UnityEngine;

/// <summary>
/// A bar anchored at its left end, as wide as its fill: 0 is empty, 1 the full width.
/// </summary>
public class FillSprite : MonoBehaviour
{
	[SerializeField] private float _fullWidth = 100f;	// In world units.

	private float _fill;

	public float fill
	{
		get { return _fill; }
		set
		{
			_fill = Mathf.Clamp01(value);
			transform.localScale = new Vector3(_fill, 1f, 1f);
		}
	}

	/// <summary>
	/// The bar's width now, in world units.
	/// </summary>
	public float width
	{
		get { return _fullWidth * _fill; }
	}
}
