using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The city's clock and its news flashes. The clock counts game seconds (kept in the save) while
/// time is not paused; each day of _dayLength seconds is day time until _nightStart, then night.
/// News flashes from the communicator database start when the clock reaches their start time and
/// end when their duration has passed; the player records both.
/// </summary>
public class Communicator : MonoBehaviour
{
	private const string TIME_SAVE_KEY = "CityTime";

	public static Communicator instance { get; private set; }

	[SerializeField] private float _dayLength = 600f;	// Seconds in one day and night.
	[SerializeField] private float _nightStart = 420f;	// Seconds into a day when night falls.

	/// <summary>
	/// While true the clock stands still, and with it the news flashes.
	/// </summary>
	public bool pauseTime;

	public event Action StartDayTime;
	public event Action StartNightTime;
	public event Action<NewsFlash> NewsFlashStarted;
	public event Action<NewsFlash> NewsFlashEnded;

	public bool isDayTime { get; private set; }

	[SerializeField] private tk2dUIItem _missionsButton;				// Opens the missions list.
	[SerializeField] private GameObject _missionScroller;				// The missions list.
	[SerializeField] private TMPro.TextMeshPro _missionListText;		// One line per active mission.
	[SerializeField] private tk2dUIItem _missionScrollerCloseButton;	// Closes the missions list.

	/// <summary>
	/// Raised just before the missions list shows.
	/// </summary>
	public event Action MissionScrollerWillAppear;

	/// <summary>
	/// Whether the missions list is showing.
	/// </summary>
	public bool MissionScrollerActive()
	{
		return _missionScroller != null && _missionScroller.activeSelf;
	}

	private float currentTime;
	private List<NewsFlash> activeNewsFlashes = new List<NewsFlash>();

	void Awake()
	{
		instance = this;
		currentTime = SaveUtility.GetFloat(TIME_SAVE_KEY, 0f);
		isDayTime = IsDayTimeAt(currentTime);
	}

	void Update()
	{
		if(!pauseTime)
		{
			currentTime += Time.deltaTime;

			if(isDayTime != IsDayTimeAt(currentTime))
			{
				isDayTime = !isDayTime;
				SaveUtility.SetFloat(TIME_SAVE_KEY, currentTime);
				if(isDayTime)
				{
					if(StartDayTime != null)
						StartDayTime();
				}
				else
				{
					if(StartNightTime != null)
						StartNightTime();
				}
			}
		}

		UpdateNewsFlashes();
	}

	void OnEnable()
	{
		if(_missionsButton != null)
			_missionsButton.OnClick += OnClickMissions;
		if(_missionScrollerCloseButton != null)
			_missionScrollerCloseButton.OnClick += CloseMissions;
	}

	void OnDisable()
	{
		SaveUtility.SetFloat(TIME_SAVE_KEY, currentTime);
		if(_missionsButton != null)
			_missionsButton.OnClick -= OnClickMissions;
		if(_missionScrollerCloseButton != null)
			_missionScrollerCloseButton.OnClick -= CloseMissions;
	}

	/// <summary>
	/// Makes the missions button available, so the missions list can be opened.
	/// </summary>
	public void ActivateMissions()
	{
		_missionsButton.gameObject.SetActive(true);
	}

	/// <summary>
	/// Opens the missions list with the player's active missions, one line each.
	/// </summary>
	public void OnClickMissions()
	{
		if(MissionScrollerWillAppear != null)
			MissionScrollerWillAppear();

		List<string> lines = new List<string>();
		List<MissionData> activeMissions = Player.instance.activeMissions;
		for(int i = 0; i < activeMissions.Count; ++i)
		{
			Mission mission = GameManager.instance.communicatorDatabase.GetMission(activeMissions[i].uid);
			if(mission != null && !string.IsNullOrEmpty(mission.description))
				lines.Add(mission.description);
		}
		_missionListText.text = string.Join("\n", lines);
		_missionScroller.SetActive(true);
	}

	/// <summary>
	/// Closes the missions list.
	/// </summary>
	public void CloseMissions()
	{
		_missionScroller.SetActive(false);
	}

	/// <summary>
	/// The number of whole days the city's clock has run.
	/// </summary>
	public int GetCurrentDay()
	{
		return (int)(currentTime / _dayLength);
	}

	/// <summary>
	/// The city's clock, in seconds.
	/// </summary>
	public float GetCurrentTime()
	{
		return currentTime;
	}

	public bool IsActiveNewsFlash(int uid)
	{
		return activeNewsFlashes.Exists(x => x.uid == uid);
	}

	private bool IsDayTimeAt(float time)
	{
		return time % _dayLength < _nightStart;
	}

	/// <summary>
	/// Starts the news flashes whose time has come, takes up those the save holds as running, and
	/// ends those whose duration has passed.
	/// </summary>
	private void UpdateNewsFlashes()
	{
		if(GameManager.instance == null || Player.instance == null)
			return;

		List<NewsFlash> newsFlashes = GameManager.instance.communicatorDatabase.newsFlashes;
		for(int i = 0; i < newsFlashes.Count; ++i)
		{
			NewsFlash newsFlash = newsFlashes[i];
			NewsFlashData newsFlashData = Player.instance.GetNewsFlashData(newsFlash.uid);

			if(newsFlashData == null)
			{
				if(currentTime < newsFlash.startTime)
					continue;
				Player.instance.StartNewsFlash(newsFlash.uid, currentTime);
				newsFlashData = Player.instance.GetNewsFlashData(newsFlash.uid);
			}

			if(newsFlashData.completed)
				continue;

			if(!activeNewsFlashes.Contains(newsFlash))
			{
				activeNewsFlashes.Add(newsFlash);
				if(NewsFlashStarted != null)
					NewsFlashStarted(newsFlash);
			}

			if(currentTime - newsFlashData.timeActive >= newsFlash.durationTime)
			{
				activeNewsFlashes.Remove(newsFlash);
				Player.instance.CompleteNewsFlash(newsFlash.uid);
				if(NewsFlashEnded != null)
					NewsFlashEnded(newsFlash);
			}
		}
	}
}
