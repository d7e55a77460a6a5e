using TMPro;
using UnityEngine;

/// <summary>
/// A popup that asks the player to confirm or cancel (Prefabs/GUI/PopUP_Window_Coins). Either
/// button answers it (isConfirmed) and hides it; a disabled confirm button cannot be tapped.
/// </summary>
public class PopupDialog : MonoBehaviour
{
	[SerializeField] private TextMeshPro _headerText;
	[SerializeField] private TextMeshPro _descriptionText;
	[SerializeField] private TextMeshPro _amountText;
	[SerializeField] private tk2dUIItem _confirmButton;
	[SerializeField] private tk2dUIItem _cancelButton;
	[SerializeField] private tk2dBaseSprite _confirmSprite;	// Greyed out while confirm is disabled.

	public TextMeshPro headerText { get { return _headerText; } }
	public TextMeshPro descriptionText { get { return _descriptionText; } }
	public TextMeshPro amountText { get { return _amountText; } }

	/// <summary>
	/// Whether the last answer was confirm. Cleared each time the popup shows.
	/// </summary>
	public bool isConfirmed { get; private set; }

	void OnEnable()
	{
		isConfirmed = false;
		_confirmButton.OnClick += HandleConfirm;
		_cancelButton.OnClick += HandleCancel;
	}

	void OnDisable()
	{
		_confirmButton.OnClick -= HandleConfirm;
		_cancelButton.OnClick -= HandleCancel;
	}

	public void EnableConfirmButton()
	{
		_confirmButton.enabled = true;
		if(_confirmSprite != null)
			_confirmSprite.color = Color.white;
	}

	public void DisableConfirmButton()
	{
		_confirmButton.enabled = false;
		if(_confirmSprite != null)
			_confirmSprite.color = Color.gray;
	}

	private void HandleConfirm()
	{
		isConfirmed = true;
		gameObject.SetActive(false);
	}

	private void HandleCancel()
	{
		isConfirmed = false;
		gameObject.SetActive(false);
	}
}
