/*
 * Keeps one persistent daily mission going. After Init loads the config, it either re-registers
 * the mission already stored on Player or generates a new one. A once-per-second coroutine
 * replaces the mission when its remaining time reaches zero. GenerateMission seeds
 * UnityEngine.Random from the date, so on the same day the roll picks the same type, targets and
 * figures, then reseeds from the tick count. The mission itself lives on Player; this class reads
 * it through currentDailyMission, registers it with the communicator database and raises the
 * generated and expired notifications.
 */
using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Manages the generation of daily missions
/// </summary>
public class DailyMissionManager : MonoBehaviour
{
    /// <summary>
    /// Set in OnApplicationQuit; once true, the instance getter stops creating a new GameObject and
    /// returns whatever _instance holds, possibly null.
    /// </summary>
    private static bool didApplicationQuit;

    private static DailyMissionManager _instance;
    /// <summary>
    /// The singleton instance
    /// </summary>
    public static DailyMissionManager instance
    {
        get
        {
            // Lazily creates the manager on first access, and its Awake marks the object
            // DontDestroyOnLoad; Init still has to be called separately before missions are
            // generated.
            if (_instance == null && !didApplicationQuit)
            {
                _instance = (new GameObject("DailyMissionManager")).AddComponent<DailyMissionManager>();
            }

            return _instance;
        }
    }

    /// <summary>
    /// Invoked after the current daily mission is generated
    /// </summary>
    public Action DailyMissionGenerated;
    /// <summary>
    /// Invoked after the current daily mission expires
    /// </summary>
    public Action<DailyMissionData> DailyMissionExpired;

    /// <summary>
    /// The current daily mission, automatically replaced once it expires
    /// </summary>
    public DailyMissionData currentDailyMission
    {
        // Reads straight from Player, so Player.instance must exist before this property or
        // anything using it is touched.
        get { return Player.instance.currentDailyMission; }
    }

    /// <summary>
    /// Generates missions fully at random instead of from the date-based seed
    /// </summary>
    public static bool debugMissions { get; set; }
    /// <summary>
    /// By how much the seed should be off by, when generating missions
    /// </summary>
    public static TimeSpan debugTimeOffset { get; set; }

    private bool isInitialized;

    private DailyMissionConfig config;

    private void Awake()
    {
        GameObject.DontDestroyOnLoad(gameObject);

        // Removed again in OnDestroy; the handler does nothing until Init has run.
        EventMessenger.Instance.AddListener<LanguageChangedEvent>(HandleLanguageChangedEvent);
    }

    private void OnEnable()
    {
        // The expiry loop runs even before Init, so a stored mission can expire here, but
        // GenerateMission returns early until Init sets isInitialized.
        StartCoroutine(UpdateRemainingTimeRoutine());
    }

    private void OnApplicationQuit()
    {
        didApplicationQuit = true;
    }

    private void OnDestroy()
    {
        EventMessenger.Instance.RemoveListener<LanguageChangedEvent>(HandleLanguageChangedEvent);

        if (Player.instance != null)
        {
            Player.instance.DailyMissionCompleted -= HandleDailyMissionCompleted;
        }
    }

    /// <summary>
    /// Initializes this instance
    /// </summary>
    public void Init()
    {
        // Guarded so repeated calls neither reload the config, roll a new mission, nor add the
        // completion handler twice.
        if (!isInitialized)
        {
            config = Resources.Load<DailyMissionConfig>("DailyMissionConfig");

            // Must be set before GenerateMission, which returns immediately while isInitialized is
            // false.
            isInitialized = true;

            if (Player.instance.currentDailyMission == null)
            {
                GenerateMission();
            }
            else
            {
                // A mission already stored on Player is registered with the communicator database
                // instead of being rerolled, so the player keeps the same mission.
                GameManager.instance.communicatorDatabase.AddDailyMission(Player.instance.currentDailyMission);
            }

            Player.instance.DailyMissionCompleted += HandleDailyMissionCompleted;
        }
    }

    private void HandleLanguageChangedEvent(LanguageChangedEvent evt)
    {
        if (!isInitialized || currentDailyMission == null)
        {
            return;
        }

        // Copies the current mission's description onto the communicator's entry so its text
        // follows the new language; a missing entry is skipped.
        var quest = GameManager.instance.communicatorDatabase.GetMission(currentDailyMission.uid);
        if (quest != null)
        {
            quest.description = currentDailyMission.description;
        }
    }

    private void HandleDailyMissionCompleted(int uid)
    {
    }

    private IEnumerator UpdateRemainingTimeRoutine()
    {
        while (true)
        {
            if (currentDailyMission != null)
            {
                // Zero or negative remaining time counts as expired, so a mission that ended while
                // the game was closed is replaced on the first tick.
                if (currentDailyMission.GetTimeSpanRemaining().TotalSeconds <= 0)
                {
                    // Listeners and the DailyMissionExpiredEvent receive the old mission before
                    // Player's slot is cleared; GenerateMission then stores the replacement.
                    OnDailyMissionExpired(currentDailyMission);

                    EventMessenger.Instance.Raise(new DailyMissionExpiredEvent(currentDailyMission));
                    Player.instance.SetCurrentDailyMission(null);

                    GenerateMission();
                }

            }

            // Checking once per second means expiry can be noticed up to a second late.
            yield return new WaitForSeconds(1);
        }
    }

    private void GenerateMission()
    {
        if (!isInitialized)
        {
            return;
        }

        Debug.Log("[DailyMissionManager] - Generating Daily Mission...");

        if (!config.totallyRandom && !debugMissions)
        {
            // The seed is Year*1000+DayOfYear, distinct for each calendar day because DayOfYear
            // never exceeds 366; config.debugDaysOffset and debugTimeOffset shift which day is
            // used.
            var seedDate = DateTime.Now.AddDays(config.debugDaysOffset).Add(debugTimeOffset);
            UnityEngine.Random.InitState(seedDate.Year * 1000 + seedDate.DayOfYear);
        }
        else
        {
            // Tick-count seeding makes every generation differ in random or debug mode.
            UnityEngine.Random.InitState(Environment.TickCount);
        }

        var newRoll = new DailyMissionData();

        // DayOfWeek runs from Sunday as 0 to Saturday as 6, so uid ranges over 10000 to 10006 and
        // the same value recurs each week.
        newRoll.uid = 10000 + (int)DateTime.Now.DayOfWeek;

        var missionTypes = (DailyMissionType[])Enum.GetValues(typeof(DailyMissionType));

        // Rerolls until the type differs from ScavengerHunt, so that type is never picked; the
        // loop ends only if the enum has another value.
        do
        {
            newRoll.type = missionTypes[UnityEngine.Random.Range(0, missionTypes.Length)];
        } while (newRoll.type == DailyMissionType.ScavengerHunt);

        var setup = config.GetRandomSetupByType(newRoll.type);

        if (setup == null)
        {
            Debug.LogError("[DailyMissionManager] - There are no daily mission setups for the mission type of " + newRoll.type + ". Please remedy this.");
            // Reseeds before returning so the date seed does not remain in effect; no mission is
            // stored or announced in this case.
            UnityEngine.Random.InitState(Environment.TickCount);
            return;
        }

        newRoll.difficulty = setup.difficultyLevel;

        NPCDefinition required_figure_NPC = null;

        var figureClassValues = new System.Collections.Generic.List<CharacterClass>((CharacterClass[])Enum.GetValues(typeof(CharacterClass)));
        // None is removed so class conditions and shopping configs pick only a real class.
        figureClassValues.Remove(CharacterClass.None);

        // Randomize mission data
        var validNPCs = new System.Collections.Generic.List<string>(config.GetAllValidNPCs());

        switch (newRoll.type)
        {
            case DailyMissionType.DefeatNPC:

                // Draws NPC ids without replacement until one resolves to a definition; if none
                // resolve, this branch leaves battleConfig and the figures unset.
                while(validNPCs.Count > 0)
                {
                    var idx = UnityEngine.Random.Range(0, validNPCs.Count);
                    required_figure_NPC = GameManager.instance.npcDatabase.GetNPCDef(validNPCs[idx]);
                    validNPCs.RemoveAt(idx);

                    if (required_figure_NPC != null)
                        break;
                }

                if(required_figure_NPC != null)
                {
                    newRoll.battleConfig = new MissionTypeConfigBattle();
                    newRoll.battleConfig.targetType = MissionTypeConfigBattle.TargetType.DefeatNPC;
                    newRoll.battleConfig.npcGuid = required_figure_NPC.guid;
                    newRoll.battleConfig.count = 1;

                    newRoll.battleCondition = new BattleCondition();

                    // Integer Range(0, 3) returns 0, 1 or 2, choosing among the class, tag and
                    // name conditions with equal weight.
                    var r = UnityEngine.Random.Range(0, 3);

                    if (r == 0)
                    {
                        newRoll.battleCondition.conditionType = BattleCondition.ConditionType.FigureClass;
                        newRoll.battleCondition.comparison1 = Comparison.Exactly;
                        newRoll.battleCondition.intValue1 = 3;
                        newRoll.battleCondition.intValue2 = (int)figureClassValues[UnityEngine.Random.Range(0, figureClassValues.Count)];
                    }
                    else if (r == 1)
                    {
                        newRoll.battleCondition.conditionType = BattleCondition.ConditionType.FigureTags;
                        newRoll.battleCondition.comparison1 = Comparison.Exactly;
                        newRoll.battleCondition.intValue1 = 3;
                        newRoll.battleCondition.stringValue1 = config.validFigTags[UnityEngine.Random.Range(0, config.validFigTags.Count)];
                    }
                    else
                    {
                        newRoll.battleCondition.conditionType = BattleCondition.ConditionType.FigureName;
                        newRoll.battleCondition.comparison1 = Comparison.AtLeast;
                        newRoll.battleCondition.intValue1 = 1;
                        // The name condition stores a character uid, picked with the same filter
                        // as the overrides below: active, usable in battle and absent from
                        // config.excludeCharacterUids.
                        newRoll.battleCondition.intValue2 = GameManager.instance.characterDatabase.GetRandomCharacter(x => !config.excludeCharacterUids.Contains(x.uid) && x.isActive && x.canUseInBattle).uid;
                    }

                    // Three figure overrides, each a random eligible character; level is drawn
                    // from the setup before RollTournamentFigure, shiny rank after it.
                    newRoll.figureOverrides = new TournamentRoundFigureData[3];

                    for (int i = 0; i < newRoll.figureOverrides.Length; ++i)
                    {
                        var data = new TournamentRoundFigureData();
                        data.characterUID = GameManager.instance.characterDatabase.GetRandomCharacter(x => !config.excludeCharacterUids.Contains(x.uid) && x.isActive && x.canUseInBattle).uid;
                        data.level = setup.characterRollOptions.level.GetRandomValue();
                        CharacterRoller.RollTournamentFigure(data);
                        data.shinyRank = setup.characterRollOptions.shinyRank.GetRandomValue();

                        newRoll.figureOverrides[i] = data;
                        Debug.Log(data);
                    }
                }

                break;
            case DailyMissionType.DefeatNPCType:
                // Create battle config
                newRoll.battleConfig = new MissionTypeConfigBattle();
                newRoll.battleConfig.targetType = MissionTypeConfigBattle.TargetType.DefeatNPCTag;
                newRoll.battleConfig.npcTag = config.validNPCTags[UnityEngine.Random.Range(0, config.validNPCTags.Count)];
                // The required number of defeats comes from setup.rangedIntValue1.
                newRoll.battleConfig.count = setup.rangedIntValue1.GetRandomValue();
                break;
            case DailyMissionType.Shopping:

                // Create shop config
                newRoll.buyConfig = new MissionTypeConfigBuy();
                newRoll.buyConfig.toyType = ToyType.Figure;
                newRoll.buyConfig.figureConfig = new MissionTypeConfigBuy.FigureConfig();

                // Integer Range(0, 2) returns 0 or 1, so shopping missions ask for a figure class
                // or a figure tag with equal weight.
                var rr = UnityEngine.Random.Range(0, 2);

                if(rr == 0)
                {
                    newRoll.buyConfig.figureConfig.type = MissionTypeConfigBuy.FigureConfig.Type.Class;
                    newRoll.buyConfig.figureConfig.validUids = new int[] { (int)figureClassValues[UnityEngine.Random.Range(0, figureClassValues.Count)] };
                }
                else
                {
                    newRoll.buyConfig.figureConfig.type = MissionTypeConfigBuy.FigureConfig.Type.Tag;
                    newRoll.buyConfig.figureConfig.validTags = new string[] { config.validFigTags[UnityEngine.Random.Range(0, config.validFigTags.Count)] };
                }

                newRoll.buyConfig.count = setup.rangedIntValue1.GetRandomValue();

                // Same without-replacement draw as DefeatNPC; here the NPC only sets
                // missionLocationNPC, which stays unset when no id resolves.
                while (validNPCs.Count > 0)
                {
                    var idx = UnityEngine.Random.Range(0, validNPCs.Count);
                    required_figure_NPC = GameManager.instance.npcDatabase.GetNPCDef(validNPCs[idx]);
                    validNPCs.RemoveAt(idx);

                    if (required_figure_NPC != null)
                        break;
                }

                if (required_figure_NPC != null)
                {
                    newRoll.missionLocationNPC = required_figure_NPC.guid;
                }
                break;

            default:
                break;
        }

        // Randomize rewards
        newRoll.coinReward = 0;
        // Totals are reset and then summed, so two Coins rewards of 50 and 25 give coinReward 75.
        newRoll.rainbowCoinReward = 0;

        for(int i = 0; i < setup.rewards.Length; ++i)
        {
            var r = setup.rewards[i];
            switch(r.type)
            {
                case PlayerRewardType.Currency:
                    if (r.currencyType == CurrencyType.Coins)
                        newRoll.coinReward += r.amount;
                    else if (r.currencyType == CurrencyType.RainbowCoins)
                        newRoll.rainbowCoinReward += r.amount;
                    break;
                case PlayerRewardType.Item:
                    {
                        // Only item rewards that resolve to a ModChipDefinition are kept, and a
                        // later one overwrites an earlier one.
                        if(r.itemUID > -1 && GameManager.instance.itemDatabase.GetItem(r.itemUID) is ModChipDefinition)
                        {
                            newRoll.modChipReward = r.itemUID;
                        }
                    }
                    break;
                case PlayerRewardType.Figure:
                    // The list is created on the first figure reward, so it stays null when the
                    // setup has none.
                    if (newRoll.characterRewards == null)
                    {
                        newRoll.characterRewards = new System.Collections.Generic.List<CharacterRewardData>();
                    }

                    newRoll.characterRewards.Add(r.figure);
                    break;
            }
        }

        Debug.Log("[DailyMissionManager] - New Daily Mission Generated: " + newRoll.type + '\n' + newRoll.description);

        GameManager.instance.communicatorDatabase.AddDailyMission(newRoll);
        Player.instance.SetCurrentDailyMission(newRoll);

        // Reseeding here means random calls after generation no longer follow the date seed.
        UnityEngine.Random.InitState(Environment.TickCount);

        // Raised after Player holds the new mission, so listeners reading currentDailyMission see
        // it.
        OnDailyMissionGenerated();
    }

    /// <summary>
    /// Determines whether the current daily mission is available to start
    /// </summary>
    public bool IsDailyMissionAvailable()
    {
        // Available means a mission exists and the player has neither started nor completed it.
        return currentDailyMission != null && !Player.instance.HasActiveMission(currentDailyMission.uid) && !Player.instance.HasMissionCompleted(currentDailyMission.uid);
    }
    /// <summary>
    /// Determines whether the current daily mission is complete.
    /// NOTE: Daily Missions are auto-removed as soon as the timer runs out
    /// </summary>
    public bool IsDailyMissionComplete()
    {
        return currentDailyMission != null && Player.instance.HasMissionCompleted(currentDailyMission.uid);
    }

    /// <summary>
    /// Forces the generation of a new daily mission
    /// </summary>
    public void ForceGenerateMission()
    {
        Debug.Log("[DailyMissionManager] - Force Generating Daily Mission...");

        // With date seeding this clears and regenerates the same day's mission; only random or
        // debug mode gives a different one, and no expired notification is raised.
        if (currentDailyMission != null)
        {
            Player.instance.SetCurrentDailyMission(null);
        }

        GenerateMission();
    }

    private void OnDailyMissionGenerated()
    {
        // Invoking a null Action would throw, so it is called only when there are subscribers.
        if (DailyMissionGenerated != null)
        {
            DailyMissionGenerated();
        }
    }

    private void OnDailyMissionExpired(DailyMissionData dailyMissionData)
    {
        if (DailyMissionExpired != null)
        {
            DailyMissionExpired(dailyMissionData);
        }
    }
}
