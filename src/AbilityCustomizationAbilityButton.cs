using UnityEngine;

/// <summary>
/// One of the figure's abilities on the ability customization: it sits on the drop slot of its
/// position and was first on the slot of its originalPosition.
/// </summary>
public class AbilityCustomizationAbilityButton : MonoBehaviour
{
	public tk2dUIItem uiItem;
	public AbilityData abilityData;
	public int position;
	public int originalPosition;
}
