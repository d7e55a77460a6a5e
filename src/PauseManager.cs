using UnityEngine;

/// <summary>
/// Pauses and resumes the game: time stops while paused. While isEnabled is false (a tutorial or
/// a scene holding the screen) a pause request is ignored.
/// </summary>
public class PauseManager : MonoBehaviour
{
	public static PauseManager instance;

	public bool isEnabled = true;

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
	}

	public void Resume()
	{
		if(!isPaused)
			return;

		isPaused = false;
		Time.timeScale = timeScaleBeforePause;
	}
}
