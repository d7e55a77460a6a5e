/// <summary>
/// An item that is a mod chip
/// </summary>
public class ModChipDefinition : ItemDefinition
{
}
