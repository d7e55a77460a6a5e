using System.Collections;
using TMPro;
using UnityEngine;

/// <summary>
/// The speech bubble tutorials point with. Init shows a text at a target position through the
/// intro state; OutroBubble hides it through the outro state (each state sends an event at its end).
/// A hidden (or still showing) bubble shows again on the next Init. The animator runs on unscaled
/// time, so the bubble plays while a tutorial has stopped the game's time.
/// </summary>
public class PopUpBubble : MonoBehaviour
{
	/// <summary>
	/// None: the body sits above the target with the tail pointing down at it. UpsideDown: the
	/// body sits below the target with the tail pointing up at it.
	/// </summary>
	public enum BubbleType
	{
		None,
		UpsideDown,
	}

	private const string INTRO_STATE = "intro";
	private const string OUTRO_STATE = "outro";

	[SerializeField]
	private Animator animator;
	[SerializeField]
	private Transform body;
	[SerializeField]
	private TextMeshPro text;
	[SerializeField]
	private Transform tail;
	/// <summary>
	/// Where the body's centre sits from the target for BubbleType.None, unflipped.
	/// </summary>
	[SerializeField]
	private Vector3 bodyOffset = new Vector3(0f, 80f, 0f);
	/// <summary>
	/// The body's size, for keeping it on screen.
	/// </summary>
	[SerializeField]
	private Vector2 bodySize = new Vector2(320f, 120f);
	[SerializeField]
	private float screenMargin = 10f;

	private bool isShowing;
	private bool isIntroing;
	private bool isOutroing;
	private bool poolOnOutroComplete;

	/// <summary>
	/// True from Init until OutroBubble.
	/// </summary>
	public bool IsShowing
	{
		get { return isShowing; }
	}

	/// <summary>
	/// True from OutroBubble until the outro has played.
	/// </summary>
	public bool IsOutroing
	{
		get { return isOutroing; }
	}

	void Awake()
	{
		animator.updateMode = AnimatorUpdateMode.UnscaledTime;
	}

	void OnDisable()
	{
		// Hidden, pooled or destroyed: nothing is playing any more, so no wait is left hanging.
		StopAllCoroutines();
		isShowing = false;
		isIntroing = false;
		isOutroing = false;
	}

	/// <summary>
	/// Puts the bubble and all its parts on the layer, which decides the camera that draws it.
	/// </summary>
	public void SetLayer(int layer)
	{
		SetLayer(transform, layer);
	}

	private static void SetLayer(Transform t, int layer)
	{
		t.gameObject.layer = layer;
		for(int i = 0; i < t.childCount; ++i)
		{
			SetLayer(t.GetChild(i), layer);
		}
	}

	/// <summary>
	/// Shows text in the bubble with its tail at position (in the world of the camera that draws
	/// the bubble). flipHorizontal puts the body on the other side of the target; keepOnScreen
	/// moves the body inside camera's view, the tail staying at the target.
	/// </summary>
	public void Init(string text, Vector3 position, Camera camera, BubbleType bubbleType = BubbleType.None, bool flipHorizontal = false, bool keepOnScreen = false)
	{
		Show(text, position, camera, bubbleType, flipHorizontal, keepOnScreen, true);
	}

	/// <summary>
	/// As Init, with the tail hidden: a message near the target rather than pointing at it.
	/// </summary>
	public void InitWithoutTail(string text, Vector3 position, Camera camera, BubbleType bubbleType = BubbleType.None, bool flipHorizontal = false, bool keepOnScreen = false)
	{
		Show(text, position, camera, bubbleType, flipHorizontal, keepOnScreen, false);
	}

	private void Show(string message, Vector3 position, Camera camera, BubbleType bubbleType, bool flipHorizontal, bool keepOnScreen, bool showTail)
	{
		gameObject.SetActive(true);
		StopAllCoroutines();

		text.text = message;
		transform.position = position;

		float xSign = flipHorizontal ? -1f : 1f;
		float ySign = bubbleType == BubbleType.UpsideDown ? -1f : 1f;
		body.localPosition = new Vector3(bodyOffset.x * xSign, bodyOffset.y * ySign, bodyOffset.z);
		tail.localScale = new Vector3(xSign, ySign, 1f);
		tail.gameObject.SetActive(showTail);

		if(keepOnScreen && camera != null)
			KeepBodyOnScreen(camera);

		isShowing = true;
		isIntroing = true;
		isOutroing = false;
		animator.Play(INTRO_STATE, 0, 0f);
	}

	private void KeepBodyOnScreen(Camera camera)
	{
		Vector3 bodyPosition = body.position;
		float depth = camera.WorldToScreenPoint(bodyPosition).z;
		Vector3 viewMin = camera.ScreenToWorldPoint(new Vector3(0f, 0f, depth));
		Vector3 viewMax = camera.ScreenToWorldPoint(new Vector3(Screen.width, Screen.height, depth));
		Vector3 scale = body.lossyScale;
		float halfWidth = bodySize.x * 0.5f * Mathf.Abs(scale.x) + screenMargin;
		float halfHeight = bodySize.y * 0.5f * Mathf.Abs(scale.y) + screenMargin;
		bodyPosition.x = Mathf.Clamp(bodyPosition.x, viewMin.x + halfWidth, Mathf.Max(viewMin.x + halfWidth, viewMax.x - halfWidth));
		bodyPosition.y = Mathf.Clamp(bodyPosition.y, viewMin.y + halfHeight, Mathf.Max(viewMin.y + halfHeight, viewMax.y - halfHeight));
		body.position = bodyPosition;
	}

	/// <summary>
	/// The intro state's event at its end.
	/// </summary>
	private void OnIntroComplete()
	{
		isIntroing = false;
	}

	/// <summary>
	/// Hides the bubble through its outro, started after delay seconds (unscaled). With
	/// poolOnComplete the bubble goes back to the pool once hidden; without, it stays for the next
	/// Init. Does nothing when the bubble is not showing.
	/// </summary>
	public void OutroBubble(float delay = 0f, bool poolOnComplete = true)
	{
		if(!isShowing)
			return;

		StopAllCoroutines();
		isShowing = false;
		isIntroing = false;
		isOutroing = true;
		poolOnOutroComplete = poolOnComplete;
		StartCoroutine(PlayOutro(delay));
	}

	private IEnumerator PlayOutro(float delay)
	{
		while(delay > 0f)
		{
			delay -= Time.unscaledDeltaTime;
			yield return null;
		}
		animator.Play(OUTRO_STATE, 0, 0f);
	}

	/// <summary>
	/// The outro state's event at its end: the bubble is hidden.
	/// </summary>
	private void OnOutroComplete()
	{
		isOutroing = false;
		if(poolOnOutroComplete)
			ObjectPool.PoolObject(gameObject);
		else
			gameObject.SetActive(false);
	}

	/// <summary>
	/// Waits until the intro of the last Init has played.
	/// </summary>
	public CustomYieldInstruction WaitUntilIntroComplete()
	{
		return new WaitUntil(() => !isIntroing);
	}

	/// <summary>
	/// Waits until the outro has played and the bubble is hidden.
	/// </summary>
	public CustomYieldInstruction WaitUntilOutroComplete()
	{
		return new WaitUntil(() => !isOutroing);
	}
}
