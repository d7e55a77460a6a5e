using UnityEngine;

/// <summary>
/// A button of the tower's top menu (on the GameObject of its tk2dUIItem). A disabled one ignores
/// taps and shows grey.
/// </summary>
public class TowerMainMenuButton : MonoBehaviour
{
	[SerializeField] private tk2dSprite _backingSprite;
	public tk2dSprite backingSprite { get { return _backingSprite; } }

	public void SetButtonEnabled(bool enabled)
	{
		GetComponent<tk2dUIItem>().enabled = enabled;
		_backingSprite.color = enabled ? Color.white : Color.gray;
	}
}
