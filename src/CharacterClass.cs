/// <summary>
/// The class of a figure; None is no class
/// </summary>
public enum CharacterClass
{
	None,
	Brawn,
	Tech,
	Mystic,
	Speed
}
