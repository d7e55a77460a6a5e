using UnityEngine;

/// <summary>
/// The data asset of a tournament (a PvP battle series) that a city entity can open.
/// </summary>
public class TournamentDefinition : ScriptableObject
{
}
