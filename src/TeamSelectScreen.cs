/// <summary>
/// The pre-battle's team panel; its Go button starts the battle (PreBattleController).
/// </summary>
public class TeamSelectScreen : UnityEngine.MonoBehaviour
{
	public tk2dUIItem goButton;
}
