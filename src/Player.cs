using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The player's progress. Its state is the save: it is loaded from SaveUtility when the player
/// wakes (a new player starts empty when there is no save) and written back after every change,
/// and each change raises the event that names it.
/// </summary>
public class Player : MonoBehaviour
{
	private const string SAVE_KEY = "Player";

	/// <summary>
	/// Everything the save holds for the player.
	/// </summary>
	[Serializable]
	private class SaveData
	{
		public int currency;
		public int rainbowCurrency;
		public List<string> triggers = new List<string>();
		public List<MissionData> activeMissions = new List<MissionData>();
		public List<MissionCompletedData> completedMissions = new List<MissionCompletedData>();
		public List<ItemCount> items = new List<ItemCount>();
		public List<string> defeatedNPCs = new List<string>();
		public List<Character> characters = new List<Character>();
		// Indexes into characters.
		public List<int> activeParty = new List<int>();
		// Uids of the equipped accessories.
		public List<int> activeAccessories = new List<int>();
		public List<string> completedTournaments = new List<string>();
		public List<NewsFlashData> newsFlashes = new List<NewsFlashData>();
		public List<string> unlockedAchievements = new List<string>();
		public List<CollectedGlint> collectedGlints = new List<CollectedGlint>();
		// The daily mission as JSON, empty when there is none (a null class field would be saved as a
		// default one).
		public string currentDailyMission = string.Empty;
	}

	/// <summary>
	/// A unique quest item the player has collected, with the city day it was collected on.
	/// </summary>
	[Serializable]
	private class CollectedGlint
	{
		public string guid;
		public int day;
	}

	[Serializable]
	private class ItemCount
	{
		public int itemUID;
		public int count;
	}

	public static Player instance { get; private set; }

	public event Action<string> TriggerSet;
	public event Action<string> TriggerUnset;
	public event Action<int, bool> MissionAdded;
	public event Action<int> MissionCompleted;
	public event Action<int> MissionUpdated;
	public event Action InventoryChanged;
	public event Action<int> CurrencyUpdated;
	public event Action<int> RainbowCurrencyUpdated;
	public event Action<string> DefeatedNPC;
	public event Action CharacterCollectionChanged;
	public event Action PartyChanged;
	public event Action<Conversation> ConversationPlayed;
	/// <summary>
	/// Raised with the uid when the current daily mission is completed.
	/// </summary>
	public event Action<int> DailyMissionCompleted;

	private SaveData data;
	private DailyMissionData _currentDailyMission;

	void Awake()
	{
		// The player lives across scene loads; a scene that makes another keeps the first.
		if(instance != null && instance != this)
		{
			Destroy(gameObject);
			return;
		}
		instance = this;
		DontDestroyOnLoad(gameObject);

		string json = SaveUtility.GetString(SAVE_KEY, string.Empty);
		data = string.IsNullOrEmpty(json) ? new SaveData() : JsonUtility.FromJson<SaveData>(json);
		_currentDailyMission = JsonUtility.FromJson<DailyMissionData>(data.currentDailyMission);
		EventMessenger.Instance.AddListener<DailyMissionExpiredEvent>(HandleDailyMissionExpired);
	}

	void OnDestroy()
	{
		EventMessenger.Instance.RemoveListener<DailyMissionExpiredEvent>(HandleDailyMissionExpired);
	}

	private void Save()
	{
		SaveUtility.SetString(SAVE_KEY, JsonUtility.ToJson(data));
	}

	// ------- Triggers --------

	public bool HasTriggered(string triggerName)
	{
		return data.triggers.Contains(triggerName);
	}

	public void SetTrigger(string triggerName)
	{
		if(HasTriggered(triggerName))
			return;
		data.triggers.Add(triggerName);
		Save();
		if(TriggerSet != null)
			TriggerSet(triggerName);
	}

	public void UnsetTrigger(string triggerName)
	{
		if(!data.triggers.Remove(triggerName))
			return;
		Save();
		if(TriggerUnset != null)
			TriggerUnset(triggerName);
	}

	// ------- Missions --------

	/// <summary>
	/// The missions the player has taken and not yet completed.
	/// </summary>
	public List<MissionData> activeMissions
	{
		get { return data.activeMissions; }
	}

	public bool HasActiveMission(int missionUID)
	{
		return GetMissionData(missionUID) != null;
	}

	public bool HasMissionCompleted(int missionUID)
	{
		return GetMissionCompletedData(missionUID) != null;
	}

	/// <summary>
	/// The active mission with the uid, or null when it is not active.
	/// </summary>
	public MissionData GetMissionData(int missionUID)
	{
		return data.activeMissions.Find(x => x.uid == missionUID);
	}

	/// <summary>
	/// The completed mission with the uid, or null when it is not completed.
	/// </summary>
	public MissionCompletedData GetMissionCompletedData(int missionUID)
	{
		return data.completedMissions.Find(x => x.uid == missionUID);
	}

	/// <summary>
	/// Makes the mission active, unless it is already active or completed. isDialogueMission tells
	/// that a conversation gave it.
	/// </summary>
	public void AddMission(int missionUID, bool isDialogueMission)
	{
		if(HasActiveMission(missionUID) || HasMissionCompleted(missionUID))
			return;
		data.activeMissions.Add(new MissionData { uid = missionUID });
		Save();
		if(MissionAdded != null)
			MissionAdded(missionUID, isDialogueMission);
	}

	/// <summary>
	/// Moves an active mission to the completed ones, on the current city day.
	/// </summary>
	public void CompleteMission(int missionUID)
	{
		MissionData mission = GetMissionData(missionUID);
		if(mission == null)
			return;
		data.activeMissions.Remove(mission);
		int day = Communicator.instance != null ? Communicator.instance.GetCurrentDay() : 0;
		data.completedMissions.Add(new MissionCompletedData { uid = missionUID, dayCompleted = day });
		Save();
		if(MissionCompleted != null)
			MissionCompleted(missionUID);
		if(_currentDailyMission != null && _currentDailyMission.uid == missionUID && DailyMissionCompleted != null)
			DailyMissionCompleted(missionUID);
	}

	/// <summary>
	/// Whether an active mission of the side type is not yet completed.
	/// </summary>
	public bool HasActiveMissionOfSideType(MissionSideType sideType)
	{
		return data.activeMissions.Exists(x => !x.completed && IsOfSideType(x, sideType));
	}

	/// <summary>
	/// The active missions of the side type (completed ones whose rewards wait too), in a new list.
	/// </summary>
	public List<MissionData> GetMissionDatasByType(MissionSideType sideType)
	{
		return data.activeMissions.FindAll(x => IsOfSideType(x, sideType));
	}

	private bool IsOfSideType(MissionData missionData, MissionSideType sideType)
	{
		Mission mission = GameManager.instance.communicatorDatabase.GetMission(missionData.uid);
		return mission != null && mission.sideType == sideType;
	}

	/// <summary>
	/// Adds to an active mission's progress (MissionUpdated). Also saves what was changed on its
	/// MissionData, such as the collected guids.
	/// </summary>
	public void AddMissionProgress(int missionUID, int amount)
	{
		MissionData mission = GetMissionData(missionUID);
		if(mission == null)
			return;
		mission.progress += amount;
		Save();
		if(MissionUpdated != null)
			MissionUpdated(missionUID);
	}

	/// <summary>
	/// Marks an active mission completed (MissionUpdated). With autoCollect its rewards are given
	/// at once and it moves to the completed ones; otherwise it stays active until
	/// CollectMissionReward.
	/// </summary>
	public void CompleteMission(int missionUID, bool autoCollect)
	{
		MissionData mission = GetMissionData(missionUID);
		if(mission == null || mission.completed)
			return;
		mission.completed = true;
		Save();
		if(MissionUpdated != null)
			MissionUpdated(missionUID);
		if(autoCollect)
			CollectMissionReward(missionUID);
	}

	/// <summary>
	/// Gives a completed mission's rewards and moves it to the completed missions. A mission that
	/// is not completed, or already collected, gives nothing.
	/// </summary>
	public void CollectMissionReward(int missionUID)
	{
		MissionData missionData = GetMissionData(missionUID);
		if(missionData == null || !missionData.completed)
			return;
		Mission mission = GameManager.instance.communicatorDatabase.GetMission(missionUID);
		if(mission != null)
		{
			for(int i = 0; i < mission.rewards.Length; ++i)
				GiveReward(mission.rewards[i]);
		}
		CompleteMission(missionUID);
	}

	private void GiveReward(PlayerReward reward)
	{
		switch(reward.type)
		{
			case PlayerRewardType.Currency:
				AddCurrency(reward.currencyType, reward.amount);
				break;
			case PlayerRewardType.Item:
				AddItem(reward.itemUID, reward.amount);
				break;
			case PlayerRewardType.Figure:
				AddCharacter(GameManager.instance.characterDatabase.GetCharacter(reward.figure.characterUID), 1);
				break;
		}
	}

	// ------- Daily mission --------

	/// <summary>
	/// Today's daily mission, kept in the save so a restart restores it; null before one is rolled.
	/// </summary>
	public DailyMissionData currentDailyMission
	{
		get { return _currentDailyMission; }
	}

	public void SetCurrentDailyMission(DailyMissionData dailyMission)
	{
		_currentDailyMission = dailyMission;
		data.currentDailyMission = dailyMission == null ? string.Empty : JsonUtility.ToJson(dailyMission);
		Save();
	}

	/// <summary>
	/// A daily mission is removed, taken or completed, once its time runs out, so its uid (which
	/// comes round again each week) can be taken again.
	/// </summary>
	private void HandleDailyMissionExpired(DailyMissionExpiredEvent expiredEvent)
	{
		int uid = expiredEvent.dailyMissionData.uid;
		data.activeMissions.RemoveAll(x => x.uid == uid);
		data.completedMissions.RemoveAll(x => x.uid == uid);
		Save();
	}

	// ------- Items and currency --------

	public int GetItemCount(int itemUID)
	{
		ItemCount item = data.items.Find(x => x.itemUID == itemUID);
		return item != null ? item.count : 0;
	}

	public void AddItem(int itemUID, int amount)
	{
		ItemCount item = data.items.Find(x => x.itemUID == itemUID);
		if(item == null)
		{
			item = new ItemCount { itemUID = itemUID };
			data.items.Add(item);
		}
		item.count += amount;
		Save();
		if(InventoryChanged != null)
			InventoryChanged();
	}

	/// <summary>
	/// Takes items away, no more than the player has (InventoryChanged).
	/// </summary>
	public void RemoveItem(int itemUID, int amount)
	{
		ItemCount item = data.items.Find(x => x.itemUID == itemUID);
		if(item == null)
			return;
		item.count -= amount;
		if(item.count <= 0)
			data.items.Remove(item);
		Save();
		if(InventoryChanged != null)
			InventoryChanged();
	}

	public int currency
	{
		get { return data.currency; }
	}

	public int rainbowCurrency
	{
		get { return data.rainbowCurrency; }
	}

	public void AddCurrency(CurrencyType type, int amount)
	{
		if(type == CurrencyType.Coins)
		{
			data.currency += amount;
			Save();
			if(CurrencyUpdated != null)
				CurrencyUpdated(data.currency);
		}
		else
		{
			data.rainbowCurrency += amount;
			Save();
			if(RainbowCurrencyUpdated != null)
				RainbowCurrencyUpdated(data.rainbowCurrency);
		}
	}

	public bool HasCurrency(CurrencyType type, int amount)
	{
		return (type == CurrencyType.Coins ? data.currency : data.rainbowCurrency) >= amount;
	}

	public void RemoveCurrency(CurrencyType type, int amount)
	{
		AddCurrency(type, -amount);
	}

	// ------- Quest items --------

	/// <summary>
	/// Whether the unique quest item with the guid has been collected.
	/// </summary>
	public bool HasCollectedGlintGUID(string guid)
	{
		return data.collectedGlints.Exists(x => x.guid == guid);
	}

	/// <summary>
	/// Records a unique quest item as collected on the city day.
	/// </summary>
	public void CollectGlint(string guid, int day)
	{
		if(HasCollectedGlintGUID(guid))
			return;
		data.collectedGlints.Add(new CollectedGlint { guid = guid, day = day });
		Save();
	}

	// ------- Defeated NPCs --------

	public bool HasDefeatedNPC(string npcGuid)
	{
		return data.defeatedNPCs.Contains(npcGuid);
	}

	public void AddToDefeatedNPCs(string npcGuid)
	{
		if(HasDefeatedNPC(npcGuid))
			return;
		data.defeatedNPCs.Add(npcGuid);
		Save();
		if(DefeatedNPC != null)
			DefeatedNPC(npcGuid);
	}

	// ------- Characters --------

	/// <summary>
	/// Every figure the player owns.
	/// </summary>
	public List<Character> characters
	{
		get { return data.characters; }
	}

	/// <summary>
	/// Whether the player owns a figure of at least the given level.
	/// </summary>
	public bool HasCharacterAtLevel(int level)
	{
		return data.characters.Exists(character => character.level >= level);
	}

	/// <summary>
	/// Whether the player owns a figure of at least the given level whose mod chip is unlocked.
	/// </summary>
	public bool HasCharacterAtLevelAndModChipUnlocked(int level)
	{
		return data.characters.Exists(character => character.level >= level && character.modChipUnlocked);
	}

	/// <summary>
	/// The figures of the active party, in party order.
	/// </summary>
	public List<Character> activeParty
	{
		get { return data.activeParty.ConvertAll(index => data.characters[index]); }
	}

	public void AddCharacter(CharacterDefinition definition, int level)
	{
		data.characters.Add(new Character(definition, level));
		Save();
		if(CharacterCollectionChanged != null)
			CharacterCollectionChanged();
	}

	/// <summary>
	/// Takes an owned figure out of the collection (and out of the party).
	/// </summary>
	public void RemoveCharacter(Character character)
	{
		List<Character> party = activeParty;
		party.Remove(character);
		data.characters.Remove(character);
		data.activeParty = party.ConvertAll(x => data.characters.IndexOf(x));
		Save();
		if(CharacterCollectionChanged != null)
			CharacterCollectionChanged();
	}

	/// <summary>
	/// Makes the given owned figures the active party.
	/// </summary>
	public void SetActiveParty(List<Character> party)
	{
		data.activeParty = party.ConvertAll(character => data.characters.IndexOf(character));
		Save();
		if(PartyChanged != null)
			PartyChanged();
	}

	// ------- Accessories --------

	/// <summary>
	/// The accessories the player owns: the items that are accessories.
	/// </summary>
	public List<AccessoryItemDefinition> accessories
	{
		get { return data.items.ConvertAll(x => GameManager.instance.itemDatabase.GetItem(x.itemUID) as AccessoryItemDefinition).FindAll(x => x != null); }
	}

	/// <summary>
	/// The equipped accessories.
	/// </summary>
	public List<AccessoryItemDefinition> activeAccessories
	{
		get { return data.activeAccessories.ConvertAll(uid => (AccessoryItemDefinition)GameManager.instance.itemDatabase.GetItem(uid)); }
	}

	public void EquipAccessory(AccessoryItemDefinition accessory)
	{
		if(data.activeAccessories.Contains(accessory.uid))
			return;
		data.activeAccessories.Add(accessory.uid);
		Save();
	}

	public void UnequipAllAccessories()
	{
		data.activeAccessories.Clear();
		Save();
	}

	// ------- Conversations, tournaments, news flashes --------

	/// <summary>
	/// Records the conversation as played, in the save under its name.
	/// </summary>
	public void SetConversationPlayed(Conversation conversation)
	{
		SaveUtility.SetInt(conversation.name, 1);
		if(ConversationPlayed != null)
			ConversationPlayed(conversation);
	}

	public bool HasCompletedTournament(string tournamentName)
	{
		return data.completedTournaments.Contains(tournamentName);
	}

	/// <summary>
	/// The record of a news flash that has started, or null.
	/// </summary>
	public NewsFlashData GetNewsFlashData(int newsFlashUID)
	{
		return data.newsFlashes.Find(x => x.uid == newsFlashUID);
	}

	public bool HasCompletedNewsFlash(int newsFlashUID)
	{
		NewsFlashData newsFlash = GetNewsFlashData(newsFlashUID);
		return newsFlash != null && newsFlash.completed;
	}

	/// <summary>
	/// Records that the news flash started at the given city clock time.
	/// </summary>
	public void StartNewsFlash(int newsFlashUID, float time)
	{
		data.newsFlashes.Add(new NewsFlashData { uid = newsFlashUID, timeActive = time });
		Save();
	}

	public void CompleteNewsFlash(int newsFlashUID)
	{
		GetNewsFlashData(newsFlashUID).completed = true;
		Save();
	}

	// ------- Achievements --------

	public bool HasUnlockedAchievement(string achievementId)
	{
		return data.unlockedAchievements.Contains(achievementId);
	}
}
