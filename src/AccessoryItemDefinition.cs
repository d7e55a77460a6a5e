/// <summary>
/// An item that is an accessory; its sprite is named as the asset.
/// </summary>
public class AccessoryItemDefinition : ItemDefinition
{
	/// <summary>
	/// The Resources path of the AccessoryBattleItem played when it is used in battle, on the
	/// opponent's figure, or on the user's own with targetsOwnSide.
	/// </summary>
	public string battleItemPath;
	public bool targetsOwnSide;
}
