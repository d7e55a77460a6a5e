using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// The cover shown while one scene is swapped for another. LoadScene brings the cover in through
/// its intro state, loads the scene behind it, and takes it away through its outro state (each
/// state sends an event at its end). allowInit is false from the start of a load until the new
/// scene is loaded and has had its first frame: code that waits for a scene's objects checks it
/// before using them. The cover lives across scene loads.
/// </summary>
public class LoadingScreenCover : MonoBehaviour
{
	public const string PREFAB_PATH = "Prefabs/GUI/LoadingScreenCover";

	private const string INTRO_STATE = "intro";
	private const string OUTRO_STATE = "outro";

	public static bool allowInit = true;

	private static LoadingScreenCover instance;

	[SerializeField]
	private Animator animator;

	private string sceneToLoad;

	void Awake()
	{
		animator.updateMode = AnimatorUpdateMode.UnscaledTime;
	}

	/// <summary>
	/// Covers the screen and loads the named scene behind the cover.
	/// </summary>
	public static void LoadScene(string sceneName)
	{
		allowInit = false;
		if(instance == null)
		{
			instance = ObjectPool.GetObjectFromResource<LoadingScreenCover>(PREFAB_PATH);
			DontDestroyOnLoad(instance.gameObject);
		}
		instance.gameObject.SetActive(true);
		instance.sceneToLoad = sceneName;
		instance.animator.Play(INTRO_STATE, 0, 0f);
	}

	/// <summary>
	/// The intro state's event at its end: the screen is covered.
	/// </summary>
	private void OnCoverIntroComplete()
	{
		StartCoroutine(LoadCoveredScene());
	}

	private IEnumerator LoadCoveredScene()
	{
		yield return SceneManager.LoadSceneAsync(sceneToLoad);
		// The new scene's objects run their Start in its first frame.
		yield return null;
		allowInit = true;
		animator.Play(OUTRO_STATE, 0, 0f);
	}

	/// <summary>
	/// The outro state's event at its end: the cover is gone.
	/// </summary>
	private void OnCoverOutroComplete()
	{
		gameObject.SetActive(false);
	}
}
