/// <summary>
/// A figure given as a reward
/// </summary>
[System.Serializable]
public class CharacterRewardData
{
	public int characterUID;
}
