/// <summary>
/// The kinds of toy a buy mission can ask for
/// </summary>
public enum ToyType
{
	Figure
}
