/// <summary>
/// Whether a condition asks for something to hold or not to hold.
/// </summary>
public enum IsOrNot
{
	Is,
	IsNot,
}
