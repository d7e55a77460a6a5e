/// <summary>
/// The kinds of daily mission. The generator rolls over every value, so the order here is part
/// of the date-seeded sequence.
/// </summary>
public enum DailyMissionType
{
	/// <summary>
	/// Defeat one named NPC with a team that meets a battle condition
	/// </summary>
	DefeatNPC,
	/// <summary>
	/// Defeat a number of NPCs that carry a tag
	/// </summary>
	DefeatNPCType,
	/// <summary>
	/// Buy a number of figures of a class or tag at an NPC's shop
	/// </summary>
	Shopping,
	/// <summary>
	/// Find hidden pickups around the city (never rolled)
	/// </summary>
	ScavengerHunt
}
