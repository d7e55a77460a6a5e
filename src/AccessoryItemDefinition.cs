/// <summary>
/// An item that is an accessory; its sprite is named as the asset.
/// </summary>
public class AccessoryItemDefinition : ItemDefinition
{
}
