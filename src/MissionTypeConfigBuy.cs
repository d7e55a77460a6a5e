/// <summary>
/// The goal of a buy mission: a number of toys of a kind
/// </summary>
[System.Serializable]
public class MissionTypeConfigBuy
{
	/// <summary>
	/// Which figures count: those of a class (validUids holds the classes) or those with a tag
	/// (validTags)
	/// </summary>
	[System.Serializable]
	public class FigureConfig
	{
		public enum Type
		{
			Class,
			Tag
		}

		public Type type;

		public int[] validUids;

		public string[] validTags;
	}

	public ToyType toyType;

	public FigureConfig figureConfig;

	/// <summary>
	/// How many toys the mission needs
	/// </summary>
	public int count;
}
