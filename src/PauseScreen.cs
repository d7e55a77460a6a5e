using UnityEngine;

/// <summary>
/// The battle's pause screen; its home button can be hidden.
/// </summary>
public class PauseScreen : MonoBehaviour
{
	[SerializeField] private GameObject _homeButton;

	public bool showHomeButton
	{
		get { return _homeButton.activeSelf; }
		set { _homeButton.SetActive(value); }
	}
}
