using UnityEngine;

/// <summary>
/// A button of the character view. A disabled one ignores taps and shows grey.
/// </summary>
public class CharacterViewButton : MonoBehaviour
{
	public tk2dUIItem uiItem;
	public tk2dSprite sprite;

	public void SetEnabled(bool enabled)
	{
		uiItem.enabled = enabled;
		sprite.color = enabled ? Color.white : Color.gray;
	}
}
