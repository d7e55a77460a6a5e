using UnityEngine;

/// <summary>
/// The tutorial pointer: a tapping hand (ShowTap) or an arrow pointing one way (ShowArrow), at a
/// position in the world of the camera that draws it. Given back with ObjectPool.PoolObject.
/// </summary>
public class TutorialHands : MonoBehaviour
{
	private const string TAP_STATE = "tap";
	private const string ARROW_STATE = "arrow";

	[SerializeField]
	private Animator animator;
	[SerializeField]
	private GameObject hand;
	[SerializeField]
	private Transform arrow;

	void Awake()
	{
		animator.updateMode = AnimatorUpdateMode.UnscaledTime;
	}

	/// <summary>
	/// Shows the hand tapping at position.
	/// </summary>
	public void ShowTap(Vector3 position)
	{
		transform.position = position;
		arrow.gameObject.SetActive(false);
		hand.SetActive(true);
		animator.Play(TAP_STATE, 0, 0f);
	}

	/// <summary>
	/// Shows the arrow at position, pointing in direction (Up points up the screen at a target
	/// above it).
	/// </summary>
	public void ShowArrow(Vector3 position, TutorialArrowDirection direction)
	{
		transform.position = position;
		hand.SetActive(false);
		arrow.gameObject.SetActive(true);
		arrow.localRotation = Quaternion.Euler(0f, 0f, GetArrowAngle(direction));
		animator.Play(ARROW_STATE, 0, 0f);
	}

	/// <summary>
	/// The arrow art points up; other directions turn it about z.
	/// </summary>
	private static float GetArrowAngle(TutorialArrowDirection direction)
	{
		switch(direction)
		{
			case TutorialArrowDirection.Down:
				return 180f;
			case TutorialArrowDirection.Left:
				return 90f;
			case TutorialArrowDirection.Right:
				return -90f;
			default:
				return 0f;
		}
	}
}
