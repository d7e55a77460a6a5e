using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Tints the city's art for the time of day: the sprites and animations added to it take the day
/// tint while it is day and the night tint while it is night, and change when the communicator's
/// clock switches.
/// </summary>
public class DayNightCard : MonoBehaviour
{
	public static DayNightCard instance { get; private set; }

	[SerializeField] Color _dayTint = Color.white;
	[SerializeField] Color _nightTint = new Color(0.45f, 0.5f, 0.8f, 1f);

	private List<tk2dSprite> sprites = new List<tk2dSprite>();
	private List<AEControllerTk2d> animationControllers = new List<AEControllerTk2d>();
	private Communicator communicator;

	void Awake()
	{
		instance = this;
	}

	void Start()
	{
		communicator = Communicator.instance;
		if(communicator != null)
		{
			communicator.StartDayTime += ApplyTint;
			communicator.StartNightTime += ApplyTint;
		}
		ApplyTint();
	}

	void OnDestroy()
	{
		if(communicator != null)
		{
			communicator.StartDayTime -= ApplyTint;
			communicator.StartNightTime -= ApplyTint;
		}
	}

	/// <summary>
	/// The tint for the current time of day; day when there is no communicator.
	/// </summary>
	Color currentTint
	{
		get { return communicator == null || communicator.isDayTime ? _dayTint : _nightTint; }
	}

	public void AddSpriteToTint(tk2dSprite sprite)
	{
		if(!sprites.Contains(sprite))
			sprites.Add(sprite);
		sprite.color = currentTint;
	}

	public void AddAnimationControllerToTint(AEControllerTk2d controller)
	{
		if(!animationControllers.Contains(controller))
			animationControllers.Add(controller);
		controller.color = currentTint;
	}

	void ApplyTint()
	{
		Color tint = currentTint;
		// Art destroyed since it was added reads as null and is dropped.
		sprites.RemoveAll(s => s == null);
		animationControllers.RemoveAll(c => c == null);
		foreach(tk2dSprite sprite in sprites)
			sprite.color = tint;
		foreach(AEControllerTk2d controller in animationControllers)
			controller.color = tint;
	}
}
