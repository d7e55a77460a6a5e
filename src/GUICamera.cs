using UnityEngine;

/// <summary>
/// The camera that draws the game's GUI. It sits on that camera's GameObject.
/// </summary>
public class GUICamera : MonoBehaviour
{
	public static GUICamera instance;

	public Camera camera { get; private set; }

	[SerializeField] private Transform _anchorMiddleCenter;	// Anchor at the middle of the screen, for popups.
	public Transform anchorMiddleCenter { get { return _anchorMiddleCenter; } }

	void Awake()
	{
		instance = this;
		camera = GetComponent<Camera>();
	}
}
