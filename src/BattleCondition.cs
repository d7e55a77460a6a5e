/// <summary>
/// A condition on the team a battle is fought with. intValue1 is the number of figures compared
/// with comparison1; intValue2 holds the class or character uid, stringValue1 the tag.
/// </summary>
[System.Serializable]
public class BattleCondition
{
	public enum ConditionType
	{
		/// <summary>
		/// Figures of the class in intValue2
		/// </summary>
		FigureClass,
		/// <summary>
		/// Figures with the tag in stringValue1
		/// </summary>
		FigureTags,
		/// <summary>
		/// Figures of the character whose uid is intValue2
		/// </summary>
		FigureName
	}

	public ConditionType conditionType;

	public Comparison comparison1;

	public int intValue1;

	public int intValue2;

	public string stringValue1;
}
