using UnityEngine;

/// <summary>
/// The pad in front of a building's door. It is shown while on (the building is open) and hidden
/// while off.
/// </summary>
public class BuildingPad : MonoBehaviour
{
	[SerializeField] bool _isOn = true;

	public bool isOn
	{
		get { return _isOn; }
		set
		{
			_isOn = value;
			foreach(Renderer r in GetComponentsInChildren<Renderer>(true))
			{
				r.enabled = _isOn;
			}
		}
	}
}
