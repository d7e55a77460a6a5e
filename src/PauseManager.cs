using System;
using UnityEngine;

/// <summary>
/// Pauses and resumes the game: time stops while paused. While isEnabled is false (a tutorial or
/// a scene holding the screen) a pause request is ignored.
/// </summary>
public class PauseManager : MonoBehaviour
{
	public static PauseManager instance;

	public bool isEnabled = true;

	/// <summary>
	/// Raised with true when the game pauses and false when it resumes.
	/// </summary>
	public event Action<bool> PauseChanged;

	public bool isPaused { get; private set; }

	private float timeScaleBeforePause = 1f;

	void Awake()
	{
		instance = this;
	}

	public void Pause()
	{
		if(!isEnabled || isPaused)
			return;

		isPaused = true;
		timeScaleBeforePause = Time.timeScale;
		Time.timeScale = 0f;
		if(PauseChanged != null)
			PauseChanged(true);
	}

	public void Resume()
	{
		if(!isPaused)
			return;

		isPaused = false;
		Time.timeScale = timeScaleBeforePause;
		if(PauseChanged != null)
			PauseChanged(false);
	}
}
