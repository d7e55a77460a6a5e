using System;
using DG.Tweening;
using TMPro;
using UnityEngine;

/// <summary>
/// Shows how far the player is with the current daily mission: its description and whether it
/// is not started, in progress or complete. It sits on the daily mission panel, above it.
/// </summary>
public class DailyMissionProgressMenu : MonoBehaviour
{
	private const float ANIMATION_TIME = 0.25f;

	public static DailyMissionProgressMenu instance { get; private set; }

	/// <summary>
	/// Raised once the menu has closed
	/// </summary>
	public event Action Closed;

	[SerializeField] private GameObject _panel;				// The menu's content, shown while open.
	[SerializeField] private TextMeshPro _progressText;		// The mission and its progress.
	[SerializeField] private tk2dUIItem _closeButton;

	void Awake()
	{
		instance = this;
	}

	void OnEnable()
	{
		_closeButton.OnClick += HandleCloseClick;
	}

	void OnDisable()
	{
		_closeButton.OnClick -= HandleCloseClick;
	}

	void OnDestroy()
	{
		if (instance == this)
		{
			instance = null;
		}
	}

	/// <summary>
	/// Opens (show) or closes the menu; with animate it scales in or out, else it appears or goes
	/// at once. Closing raises Closed once the menu is gone.
	/// </summary>
	public void Show(bool show, bool animate)
	{
		_panel.transform.DOKill();

		if (show)
		{
			Refresh();
			_panel.SetActive(true);

			if (animate)
			{
				_panel.transform.localScale = Vector3.zero;
				_panel.transform.DOScale(Vector3.one, ANIMATION_TIME).SetEase(Ease.OutBack);
			}
			else
			{
				_panel.transform.localScale = Vector3.one;
			}
		}
		else if (animate)
		{
			_panel.transform.DOScale(Vector3.zero, ANIMATION_TIME).SetEase(Ease.InBack).OnComplete(Hide);
		}
		else
		{
			Hide();
		}
	}

	private void Refresh()
	{
		DailyMissionData mission = DailyMissionManager.instance.currentDailyMission;

		if (mission == null)
		{
			_progressText.text = string.Empty;
			return;
		}

		string state;
		if (Player.instance.HasMissionCompleted(mission.uid))
		{
			state = "DAILY_MISSION_PROGRESS_COMPLETE";
		}
		else if (Player.instance.HasActiveMission(mission.uid))
		{
			state = "DAILY_MISSION_PROGRESS_ACTIVE";
		}
		else
		{
			state = "DAILY_MISSION_PROGRESS_NOT_STARTED";
		}

		_progressText.text = mission.description + "\n" + Language.Get(state, "MENUS,GUI");
	}

	private void Hide()
	{
		_panel.SetActive(false);

		if (Closed != null)
		{
			Closed();
		}
	}

	private void HandleCloseClick()
	{
		Show(false, false);
	}
}
