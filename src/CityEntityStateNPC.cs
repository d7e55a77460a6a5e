/*
 * Adds NPC state data: an optional prefab path override, five conversations for different points
 * of an encounter, a battle configuration, battle requirements and a spawn-group override.
 * BattleConfiguration, declared beside it, holds the opposing figures, XP and coin rewards, three
 * team-size weights and an accessory UID.
 */
using System;
using UnityEngine;

[Serializable]
public class BattleConfiguration
{
	/// <summary>
	/// figures starts as an empty array so hasFigures gives false rather than failing on a fresh
	/// configuration; each team-size weight starts at 50 and equippedAccessoryUID at -1.
	/// </summary>
	public TournamentRoundFigureData[] figures = new TournamentRoundFigureData[0];
	public int xpReward;
	public int coinReward;
	public int teamSizeWeight1 = 50;
	public int teamSizeWeight2 = 50;
	public int teamSizeWeight3 = 50;
	public int equippedAccessoryUID = -1;
}

[Serializable]
public class CityEntityStateNPC : CityEntityState
{
	[SerializeField]
	private string _prefabPathOverride;
	public string prefabPathOverride
	{
		get { return _prefabPathOverride; }
	}

	//CONVERSATION
	[SerializeField]
	private Conversation _immediateConversation;
	public Conversation immediateConversation
	{
		get { return _immediateConversation; }
	}

	[SerializeField]
	private Conversation _mainConversation;
	public Conversation mainConversation
	{
		get { return _mainConversation; }
	}

	[SerializeField]
	private Conversation _greetingConversation;
	public Conversation greetingConversation
	{
		get { return _greetingConversation; }
	}

	[SerializeField]
	private Conversation _preBattleConversation;
	public Conversation preBattleConversation
	{
		get { return _preBattleConversation; }
	}

	[SerializeField]
	private Conversation _defeatedConversation;
	public Conversation defeatedConversation
	{
		get { return _defeatedConversation; }
	}

	//BATTLE
	[SerializeField]
	private BattleConfiguration _battleConfig;
	public BattleConfiguration battleConfig
	{
		get { return _battleConfig; }
	}

	[SerializeField]
	private BattleRequirements _battleRequirements;
	public BattleRequirements battleRequirements
	{
		get { return _battleRequirements; }
	}

	[Serializable]
	public class BattleRequirements
	{
		public bool useRequirements;
		public bool extendIntoBattle;
		public Conversation conversation;
		public NPCBattleCondition[] conditions;
	}

	[SerializeField]
	private NPCSpawnGroupConfig _npcSpawnGroupConfig;
	public NPCSpawnGroupConfig npcSpawnGroupConfig
	{
		get { return _npcSpawnGroupConfig; }
	}

	[Serializable]
	public class NPCSpawnGroupConfig
	{
		public bool overrideSpawnManager;
		public int spawnGroupOverrideIndex;
	}

	/// <summary>
	/// True when the battle configuration lists at least one figure; it reads through
	/// _battleConfig, which the constructor leaves unassigned, so it relies on a serialized
	/// configuration.
	/// </summary>
	public bool hasFigures
	{
		get { return _battleConfig.figures.Length > 0; }
	}

	public CityEntityStateNPC(string name) : base(name) { }
}
