using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The city's on-screen controls: the communicator with its mission flag, the pause and squad
/// buttons, the pause screen's resume button, the cinema bars, and the hiding and showing of the
/// map's landmarks.
/// </summary>
public class GameUI : MonoBehaviour
{
	public static GameUI instance;

	public GameObject communicator;		// The communicator's button.
	public GameObject pauseButton;		// Pauses the game (through PauseManager).

	[SerializeField] private Transform _missionFlagIcon;	// The communicator's mission flag, where collected quest items fly.
	public Transform missionFlagIcon { get { return _missionFlagIcon; } }

	[SerializeField]
	private GameObject mySquadButton;	// The button of the player's squad.
	[SerializeField]
	private GameObject cinemaBars;		// The bars over and under the screen in cut scenes.
	[SerializeField]
	private tk2dUIItem resumeButton;	// The pause screen's resume button.

	private tk2dUIItem pauseButtonItem;

	// The landmarks HideAllLandmarksBut hid, for ShowAllLandmarks.
	private List<Landmark> hiddenLandmarks = new List<Landmark>();

	public bool showingCinemaBars
	{
		get { return cinemaBars.activeSelf; }
	}

	void Awake()
	{
		instance = this;
	}

	// The buttons are wired once the scene has set them up.
	void Start()
	{
		if(pauseButton != null)
		{
			pauseButtonItem = pauseButton.GetComponent<tk2dUIItem>();
			pauseButtonItem.OnClick += PauseButton_OnClick;
		}
		if(resumeButton != null)
			resumeButton.OnClick += ResumeButton_OnClick;
	}

	void OnDestroy()
	{
		if(pauseButtonItem != null)
			pauseButtonItem.OnClick -= PauseButton_OnClick;
		if(resumeButton != null)
			resumeButton.OnClick -= ResumeButton_OnClick;
	}

	/// <summary>
	/// The pause screen shows while the game is paused. Does nothing while pausing is turned off.
	/// </summary>
	void PauseButton_OnClick()
	{
		PauseManager.instance.Pause();
		if(PauseManager.instance.isPaused)
			CityController.instance.pauseScreen.SetActive(true);
	}

	void ResumeButton_OnClick()
	{
		CityController.instance.pauseScreen.SetActive(false);
		PauseManager.instance.Resume();
	}

	public void HideMySquad()
	{
		mySquadButton.SetActive(false);
	}

	public void ShowMySquad()
	{
		mySquadButton.SetActive(true);
	}

	/// <summary>
	/// Hides every landmark showing on the map except the given one (all of them when it is null),
	/// until ShowAllLandmarks.
	/// </summary>
	public void HideAllLandmarksBut(Landmark landmark = null)
	{
		foreach(Landmark shown in FindObjectsOfType<Landmark>())
		{
			if(shown == landmark)
				continue;
			shown.gameObject.SetActive(false);
			hiddenLandmarks.Add(shown);
		}
	}

	/// <summary>
	/// Shows again the landmarks HideAllLandmarksBut hid.
	/// </summary>
	public void ShowAllLandmarks()
	{
		foreach(Landmark hidden in hiddenLandmarks)
		{
			if(hidden != null)
				hidden.gameObject.SetActive(true);
		}
		hiddenLandmarks.Clear();
	}
}
