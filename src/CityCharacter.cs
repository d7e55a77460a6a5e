using System;
using UnityEngine;

/// <summary>
/// The player's character on the city map. It walks to the points the city sends it to (a tap on
/// the map) until it arrives or StopMove stops it. Which character it is (characterType) is kept in
/// the save and shared by every scene.
/// </summary>
public class CityCharacter : MonoBehaviour
{
	private const string CHARACTER_TYPE_SAVE_KEY = "CityCharacterType";

	private static CityCharacterType _characterType;
	/// <summary>
	/// The character the player plays as. Setting a new one saves it and raises CharacterTypeChanged.
	/// </summary>
	public static CityCharacterType characterType
	{
		get { return _characterType; }
		set
		{
			if(value == _characterType)
				return;
			_characterType = value;
			SaveUtility.SetInt(CHARACTER_TYPE_SAVE_KEY, (int)value);
			if(CharacterTypeChanged != null)
				CharacterTypeChanged(value);
		}
	}

	public static event Action<CityCharacterType> CharacterTypeChanged;

	[SerializeField] private CityCharacterType _defaultCharacterType = CityCharacterType.Robin;	// The character of a new player.
	[SerializeField] private float _walkSpeed = 3f;		// World units a second.

	private bool _allowInput = true;
	/// <summary>
	/// While false, taps on the map do not move the character.
	/// </summary>
	public bool AllowInput
	{
		get { return _allowInput; }
		set { _allowInput = value; }
	}

	public bool isMoving { get; private set; }

	/// <summary>
	/// Raised when a walk ends, with true when the game stopped it (StopMove's autoTrigger) and
	/// false when the character arrived or the player stopped it.
	/// </summary>
	public event Action<bool> MoveEnded;
	private Vector3 targetPosition;

	void Awake()
	{
		characterType = (CityCharacterType)SaveUtility.GetInt(CHARACTER_TYPE_SAVE_KEY, (int)_defaultCharacterType);
	}

	void Update()
	{
		if(isMoving)
		{
			transform.position = Vector3.MoveTowards(transform.position, targetPosition, _walkSpeed * Time.deltaTime);
			if(transform.position == targetPosition)
				StopMove();
		}
	}

	/// <summary>
	/// Walks to the point on the map (its depth stays the character's own).
	/// </summary>
	public void MoveTo(Vector3 point)
	{
		targetPosition = new Vector3(point.x, point.y, transform.position.z);
		isMoving = true;
	}

	/// <summary>
	/// Stops where it stands.
	/// </summary>
	public void StopMove()
	{
		StopMove(false, false);
	}

	/// <summary>
	/// Stops where it stands and raises MoveEnded with autoTrigger, the stop coming from the game
	/// rather than the player. With forceNotifyEndMove, MoveEnded is raised even when the character
	/// was not walking.
	/// </summary>
	public void StopMove(bool autoTrigger, bool forceNotifyEndMove)
	{
		bool wasMoving = isMoving;
		isMoving = false;
		if((wasMoving || forceNotifyEndMove) && MoveEnded != null)
			MoveEnded(autoTrigger);
	}
}
