/// <summary>
/// The way a TutorialHands arrow points.
/// </summary>
public enum TutorialArrowDirection
{
	Up,
	Down,
	Left,
	Right,
}
