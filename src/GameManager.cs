using UnityEngine;

/// <summary>
/// Holds the game's databases, loaded from Resources when the manager wakes. It lives across
/// scene loads; a scene that makes another keeps the first.
/// </summary>
public class GameManager : MonoBehaviour
{
	public static GameManager instance { get; private set; }

	public NPCDatabase npcDatabase { get; private set; }
	public CommunicatorDatabase communicatorDatabase { get; private set; }
	public CharacterDatabase characterDatabase { get; private set; }
	public AchievementsDatabase achievementsDatabase { get; private set; }
	public ItemDatabase itemDatabase { get; private set; }
	/// <summary>
	/// Whether the title screen has shown since the program started.
	/// </summary>
	public bool titleScreenShown { get; set; }

	void Awake()
	{
		if(instance != null && instance != this)
		{
			Destroy(gameObject);
			return;
		}
		instance = this;
		DontDestroyOnLoad(gameObject);

		npcDatabase = Resources.Load<NPCDatabase>("Databases/NPCDatabase");
		communicatorDatabase = Resources.Load<CommunicatorDatabase>("Databases/CommunicatorDatabase");
		characterDatabase = Resources.Load<CharacterDatabase>("Databases/CharacterDatabase");
		achievementsDatabase = Resources.Load<AchievementsDatabase>("Databases/AchievementsDatabase");
		itemDatabase = Resources.Load<ItemDatabase>("Databases/ItemDatabase");
	}

	/// <summary>
	/// Once the scene's objects have woken the player's save is loaded: the daily missions start
	/// from it.
	/// </summary>
	void Start()
	{
		if(Player.instance != null)
			DailyMissionManager.instance.Init();
	}
}
