/// <summary>
/// How a counted value is compared with a condition's amount.
/// </summary>
public enum Comparison
{
	EqualTo,
	MoreThan,
	LessThan,
	AtLeast,
	AtMost,
	Exactly,
}
