using System;
using UnityEngine;

/// <summary>
/// The title screen shown over the city at the start. A tap on its start button closes it and
/// raises TitleScreenClosed.
/// </summary>
public class TitleScreenController : MonoBehaviour
{
	public static TitleScreenController instance;

	public event Action TitleScreenClosed;

	[SerializeField]
	private GameObject titleScreen;
	[SerializeField]
	private tk2dUIItem startButton;

	public bool titleScreenActive
	{
		get { return titleScreen.activeSelf; }
	}

	void Awake()
	{
		instance = this;
		// It shows once, when the program starts: the city loaded again comes without it.
		if(GameManager.instance.titleScreenShown)
			titleScreen.SetActive(false);
		GameManager.instance.titleScreenShown = true;
	}

	void OnEnable()
	{
		startButton.OnClick += CloseTitleScreen;
	}

	void OnDisable()
	{
		startButton.OnClick -= CloseTitleScreen;
	}

	private void CloseTitleScreen()
	{
		if(!titleScreenActive)
			return;

		titleScreen.SetActive(false);
		if(TitleScreenClosed != null)
			TitleScreenClosed();
	}
}
