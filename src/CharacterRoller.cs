/// <summary>
/// Rolls figures for battles the game sets up itself
/// </summary>
public static class CharacterRoller
{
	/// <summary>
	/// The lowest level a figure can have
	/// </summary>
	private const int MIN_LEVEL = 1;

	/// <summary>
	/// Makes a rolled opponent figure a figure the game can field: a level below the lowest
	/// figure level is raised to it.
	/// </summary>
	public static void RollTournamentFigure(TournamentRoundFigureData data)
	{
		if (data.level < MIN_LEVEL)
		{
			data.level = MIN_LEVEL;
		}
	}
}
