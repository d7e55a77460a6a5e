/*
 * Holds the visual parts of a city NPC, fills a missing animator and box collider from its own
 * hierarchy, keeps the collider disabled at startup, and on Start registers its animation
 * controller and static sprite with DayNightCard for tinting.
 */
using UnityEngine;

public class CityNPCNew : MonoBehaviour
{
	public Animator animator;
	public AEAnimatorTk2d animatorTk2d;
	public tk2dSprite staticSprite;
	public Landmark landmark;
	public Transform iconHolder;
	public BoxCollider boxCollider;

	private AEControllerTk2d _animatorController;
	/// <summary>
	/// Each getter fetches its component on first use and caches it; a null or destroyed cached
	/// reference is looked up again, and iconRenderer also searches inactive children.
	/// </summary>
	public AEControllerTk2d animatorController
	{
		get
		{
			if (_animatorController == null)
			{
				_animatorController = GetComponentInChildren<AEControllerTk2d>();
			}
			return _animatorController;
		}
	}

	private Renderer _iconRenderer;
	public Renderer iconRenderer
	{
		get
		{
			if (_iconRenderer == null && iconHolder != null)
			{
				_iconRenderer = iconHolder.GetComponentInChildren<Renderer>(true);
			}
			return _iconRenderer;
		}
	}

	private Renderer _staticSpriteRenderer;
	public Renderer staticSpriteRenderer
	{
		get
		{
			if (_staticSpriteRenderer == null && staticSprite != null)
			{
				_staticSpriteRenderer = staticSprite.GetComponent<Renderer>();
			}
			return _staticSpriteRenderer;
		}
	}

	private void Awake()
	{
		if (animatorTk2d == null)
		{
			animatorTk2d = GetComponentInChildren<AEAnimatorTk2d>();
		}

		if (boxCollider == null)
		{
			boxCollider = GetComponent<BoxCollider>();
		}

		if (boxCollider != null)
		{
			boxCollider.enabled = false;
		}
	}

	private void Start()
	{
		if (animatorController != null)
		{
			DayNightCard.instance.AddAnimationControllerToTint(animatorController);
		}

		if (staticSprite != null)
		{
			DayNightCard.instance.AddSpriteToTint(staticSprite);
		}
	}
}
