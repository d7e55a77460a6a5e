/*
 * Holds one named city-entity state as Unity-serialized data: an active flag plus optional
 * condition groups for time of day, a trigger, tutorial steps, missions, an item, currency, player
 * character type, defeated NPCs, figures, a played conversation, a tournament and a news flash.
 * Each group pairs a use flag with its condition data, and the flag says whether that data
 * applies. The class exposes only getters, so apart from the constructor every value comes in
 * through the serialized private fields. Building, event, NPC and path-node states derive from it
 * and add their own data.
 */
using System;
using UnityEngine;

[Serializable]
public class CityEntityState
{
	/// <summary>
	/// Picks the matching rule for a Condition_Figure; nothing in this class ties a kind to a
	/// particular one of that class's value fields.
	/// </summary>
	public enum FigureConditionType
	{
		//Specific character with UID
		Character,
		//Any figure with specified tag type
		Tag,
		//Any figure with at least a certain level
		MinLevel,
		//Any figure with at least a certain number of stars
		ShinyRank,
	}

	/// <summary>
	/// Stage named by mission and news-flash conditions, which isOrNot then requires or excludes.
	/// </summary>
	public enum MissionState
	{
		Unassigned,
		Active,
		Complete,
	}

	[Serializable]
	public class Condition_TutorialStep
	{
		public CoreGameTutorial.Step step;
		public IsOrNot isOrNot;
	}

	/// <summary>
	/// missionUID starts at -1 until a mission is chosen; isOrNot decides whether the mission must
	/// or must not be in the given state.
	/// </summary>
	[Serializable]
	public class Condition_Mission
	{
		public int missionUID = -1;
		public IsOrNot isOrNot;
		public MissionState state;
		public int daysAfter;
	}

	/// <summary>
	/// The item is picked by itemUID, which defaults to -1, and is checked against amount with the
	/// chosen Comparison.
	/// </summary>
	[Serializable]
	public class Condition_Item
	{
		public int itemUID = -1;
		public Comparison comparison;
		public int amount;
	}

	[Serializable]
	public class Condition_Currency
	{
		public CurrencyType type;
		public Comparison comparison;
		public int amount;
	}

	[Serializable]
	public class Condition_NPCDefeated
	{
		public string npcGuid;
		public IsOrNot isOrNot;
	}

	/// <summary>
	/// The type field picks the rule; figureUID, intValue1 and stringValue1 are general slots
	/// shared by all kinds, count starts at 1 and inParty at false.
	/// </summary>
	[Serializable]
	public class Condition_Figure
	{
		public FigureConditionType type;
		public Comparison comparison;
		public int count = 1;
		public int figureUID;
		public int intValue1;
		public string stringValue1;
		public bool inParty = false;
	}

	[Serializable]
	public class Condition_Tournament
	{
		public string tournamentName;
		public IsOrNot hasOrNot;
	}

	[Serializable]
	public class Condition_NewsFlash
	{
		public int uid;
		public IsOrNot isOrNot;
		public MissionState state;
	}

	/// <summary>
	/// New states start active unless the serialized value says otherwise.
	/// </summary>
	[SerializeField]
	private bool _isActive = true;
	public bool isActive
	{
		get { return _isActive; }
	}

	[SerializeField]
	private string _name;
	public string name
	{
		get { return _name; }
	}

	//TIMEOFDAY
	[SerializeField]
	private bool _useTimeOfDay;
	public bool useTimeOfDay
	{
		get { return _useTimeOfDay; }
	}

	[SerializeField]
	private TimeOfDay _timeOfDay;
	public TimeOfDay timeOfDay
	{
		get { return _timeOfDay; }
	}

	//TRIGGER
	[SerializeField]
	private bool _useTrigger;
	public bool useTrigger
	{
		get { return _useTrigger; }
	}

	[SerializeField]
	private string _triggerName;
	public string triggerName
	{
		get { return _triggerName; }
	}

	//TUTORIAL STEPS
	[SerializeField]
	private bool _useTutorialStep;
	public bool useTutorialStep
	{
		get { return _useTutorialStep; }
	}

	[SerializeField]
	private Condition_TutorialStep[] _tutorialStepConditions;
	public Condition_TutorialStep[] tutorialStepConditions
	{
		get { return _tutorialStepConditions; }
	}

	//MISSIONS
	[SerializeField]
	private bool _useMissionConditions;
	public bool useMissionConditions
	{
		get { return _useMissionConditions; }
	}

	[SerializeField]
	private Condition_Mission[] _missionConditions;
	public Condition_Mission[] missionConditions
	{
		get { return _missionConditions; }
	}

	//ITEMS
	[SerializeField]
	private bool _useItemCondition;
	public bool useItemCondition
	{
		get { return _useItemCondition; }
	}

	[SerializeField]
	private Condition_Item _itemCondition;
	public Condition_Item itemCondition
	{
		get { return _itemCondition; }
	}

	//CURRENCY
	[SerializeField]
	private bool _useCurrencyCondition;
	public bool useCurrencyCondition
	{
		get { return _useCurrencyCondition; }
	}

	[SerializeField]
	private Condition_Currency _currencyCondition;
	public Condition_Currency currencyCondition
	{
		get { return _currencyCondition; }
	}

	//CHARACTER TYPE
	[SerializeField]
	private bool _usePlayerCharacterType;
	public bool usePlayerCharacterType
	{
		get { return _usePlayerCharacterType; }
	}

	[SerializeField]
	private CityCharacterType _playerCharacterType;
	public CityCharacterType playerCharacterType
	{
		get { return _playerCharacterType; }
	}

	//NPC DEFEATED
	[SerializeField]
	private bool _useHasDefeatedNPC;
	public bool useHasDefeatedNPC
	{
		get { return _useHasDefeatedNPC; }
	}

	[SerializeField]
	private Condition_NPCDefeated[] _npcDefeatedConditions;
	public Condition_NPCDefeated[] npcDefeatedConditions
	{
		get { return _npcDefeatedConditions; }
	}

	//FIGURE
	[SerializeField]
	private bool _useFigureConditions;
	public bool useFigureConditions
	{
		get { return _useFigureConditions; }
	}

	[SerializeField]
	private Condition_Figure[] _figureConditions;
	public Condition_Figure[] figureConditions
	{
		get { return _figureConditions; }
	}

	//CONVERSATION
	[SerializeField]
	private bool _useConversationPlayed;
	public bool useConversationPlayed
	{
		get { return _useConversationPlayed; }
	}

	[SerializeField]
	private Conversation _conversationPlayed;
	public Conversation conversationPlayed
	{
		get { return _conversationPlayed; }
	}

	//TOURNAMENT
	[SerializeField]
	private bool _useTournamentCondition;
	public bool useTournamentCondition
	{
		get { return _useTournamentCondition; }
	}

	[SerializeField]
	private Condition_Tournament _tournamentCondition;
	public Condition_Tournament tournamentCondition
	{
		get { return _tournamentCondition; }
	}

	//NEWS FLASH
	[SerializeField]
	private bool _useNewsFlash;
	public bool useNewsFlash
	{
		get { return _useNewsFlash; }
	}

	[SerializeField]
	private Condition_NewsFlash _newsFlash;
	public Condition_NewsFlash newsFlash
	{
		get { return _newsFlash; }
	}

	/// <summary>
	/// Only the name comes from the argument; every use flag starts false and the single-object
	/// conditions stay unassigned.
	/// </summary>
	public CityEntityState(string name)
	{
		_name = name;

		// Mission and figure condition arrays start empty rather than null, so a fresh state can
		// loop over them without a null check; the tutorial-step and defeated-NPC arrays get no
		// such default.
		_missionConditions = new Condition_Mission[0];
		_figureConditions = new Condition_Figure[0];
	}
}
