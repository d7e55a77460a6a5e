/*
 * Serializable data the mission generator reads: a setup per mission type holds difficulty, a
 * ranged count, rewards, and level and shiny-rank ranges for rolled figures, while
 * DailyMissionObject pairs a tag with an amount.
 */
using System;
using UnityEngine;

[System.Serializable]
public class DailyMissionSetup
{
    public DailyMissionType type;

    public int difficultyLevel;

    public RangedInt rangedIntValue1;

    public PlayerReward[] rewards;

    [Serializable]
    public class CharacterRollOptions
    {
        public RangedInt level;

        public RangedInt shinyRank;
    }

    [SerializeField]
    private CharacterRollOptions _characterRollOptions;
    public CharacterRollOptions characterRollOptions
    {
        get { return _characterRollOptions; }
    }
}

[System.Serializable]
public class DailyMissionObject
{
    public string tag;

    public int amount;
}
