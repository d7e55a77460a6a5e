using UnityEngine;

/// <summary>
/// A side's place on the battlefield, holding the figure that fights there now.
/// </summary>
public class BattleCharacter : MonoBehaviour
{
	public Character character { get; set; }
}
