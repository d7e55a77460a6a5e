/// <summary>
/// One opponent figure of a battle round
/// </summary>
[System.Serializable]
public class TournamentRoundFigureData
{
	public int characterUID;

	public int level;

	public int shinyRank;

	public override string ToString()
	{
		return string.Format("[TournamentRoundFigureData] character {0}, level {1}, shiny rank {2}", characterUID, level, shinyRank);
	}
}
