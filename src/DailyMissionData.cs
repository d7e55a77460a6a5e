using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

/// <summary>
/// One rolled daily mission: its goal, its rewards and the day it was rolled for. It is kept in
/// the player's save, so a restart restores it.
/// </summary>
[Serializable]
public class DailyMissionData
{
	private const string TEXT_SHEETS = "MENUS,GUI";
	private const string NAME_SHEETS = "NPCS,FIGS";
	private const string DAY_FORMAT = "yyyy-MM-dd";

	public int uid;

	public DailyMissionType type;

	/// <summary>
	/// 1 to 3, shown as stars
	/// </summary>
	public int difficulty;

	/// <summary>
	/// The goal of a DefeatNPC or DefeatNPCType mission
	/// </summary>
	public MissionTypeConfigBattle battleConfig;

	/// <summary>
	/// The team a DefeatNPC battle must be fought with
	/// </summary>
	public BattleCondition battleCondition;

	/// <summary>
	/// The opponent's figures in a DefeatNPC battle
	/// </summary>
	public TournamentRoundFigureData[] figureOverrides;

	/// <summary>
	/// The goal of a Shopping mission
	/// </summary>
	public MissionTypeConfigBuy buyConfig;

	/// <summary>
	/// The guid of the NPC whose shop a Shopping mission takes place at
	/// </summary>
	public string missionLocationNPC;

	public int coinReward;

	public int rainbowCoinReward;

	/// <summary>
	/// The uid of the mod chip given, -1 for none
	/// </summary>
	public int modChipReward = -1;

	public List<CharacterRewardData> characterRewards;

	/// <summary>
	/// The local date (yyyy-MM-dd) of the day the mission was rolled for; it expires at the
	/// midnight that ends it.
	/// </summary>
	[SerializeField]
	private string _day;

	public DailyMissionData()
	{
		_day = DateTime.Now.Add(DailyMissionManager.debugTimeOffset).ToString(DAY_FORMAT, CultureInfo.InvariantCulture);
	}

	/// <summary>
	/// The time left until the end of the day the mission was rolled for, counted from now plus
	/// DailyMissionManager.debugTimeOffset; zero or less once it has expired.
	/// </summary>
	public TimeSpan GetTimeSpanRemaining()
	{
		DateTime end = DateTime.ParseExact(_day, DAY_FORMAT, CultureInfo.InvariantCulture).AddDays(1);
		return end - DateTime.Now.Add(DailyMissionManager.debugTimeOffset);
	}

	/// <summary>
	/// What the mission asks, in the current language
	/// </summary>
	public string description
	{
		get
		{
			switch (type)
			{
				case DailyMissionType.DefeatNPC:
					// No battle config when none of the config's NPCs resolved.
					if (battleConfig == null || battleCondition == null)
					{
						return string.Empty;
					}
					return string.Format(Language.Get("DAILY_MISSION_DEFEAT_NPC", TEXT_SHEETS),
						GetNPCName(battleConfig.npcGuid),
						Language.Get("COMPARISON_" + battleCondition.comparison1.ToString().ToUpper(), TEXT_SHEETS),
						battleCondition.intValue1,
						GetConditionFigures());
				case DailyMissionType.DefeatNPCType:
					return string.Format(Language.Get("DAILY_MISSION_DEFEAT_NPC_TYPE", TEXT_SHEETS),
						battleConfig.count,
						GetTagName(battleConfig.npcTag));
				case DailyMissionType.Shopping:
					var figureConfig = buyConfig.figureConfig;
					string figures = (figureConfig.type == MissionTypeConfigBuy.FigureConfig.Type.Class)
						? GetClassName((CharacterClass)figureConfig.validUids[0])
						: GetTagName(figureConfig.validTags[0]);
					return string.Format(Language.Get("DAILY_MISSION_SHOPPING", TEXT_SHEETS),
						buyConfig.count,
						string.Format(Language.Get("DAILY_MISSION_FIGURES", TEXT_SHEETS), figures),
						GetNPCName(missionLocationNPC));
				default:
					return Language.Get("DAILY_MISSION_SCAVENGER_HUNT", TEXT_SHEETS);
			}
		}
	}

	/// <summary>
	/// The figures the battle condition asks for: of a class, with a tag, or one character
	/// </summary>
	private string GetConditionFigures()
	{
		switch (battleCondition.conditionType)
		{
			case BattleCondition.ConditionType.FigureClass:
				return string.Format(Language.Get("DAILY_MISSION_FIGURES", TEXT_SHEETS), GetClassName((CharacterClass)battleCondition.intValue2));
			case BattleCondition.ConditionType.FigureTags:
				return string.Format(Language.Get("DAILY_MISSION_FIGURES", TEXT_SHEETS), GetTagName(battleCondition.stringValue1));
			default:
				CharacterDefinition character = GameManager.instance.characterDatabase.GetCharacter(battleCondition.intValue2);
				return character != null ? Language.Get(character.characterNameKey, NAME_SHEETS) : string.Empty;
		}
	}

	private static string GetNPCName(string npcGuid)
	{
		NPCDefinition npcDef = string.IsNullOrEmpty(npcGuid) ? null : GameManager.instance.npcDatabase.GetNPCDef(npcGuid);
		if (npcDef == null)
		{
			return string.Empty;
		}
		return string.IsNullOrEmpty(npcDef.nameKey) ? npcDef.name : Language.Get(npcDef.nameKey, NAME_SHEETS);
	}

	private static string GetClassName(CharacterClass characterClass)
	{
		return Language.Get("CLASS_" + characterClass.ToString().ToUpper(), TEXT_SHEETS);
	}

	private static string GetTagName(string tag)
	{
		return Language.Get("TAG_" + tag.ToUpper(), TEXT_SHEETS);
	}
}
