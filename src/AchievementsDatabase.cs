using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Every achievement of the game, in the order the achievement screen lists them
/// (Resources/Databases/AchievementsDatabase). Which ones are unlocked is the player's save.
/// </summary>
public class AchievementsDatabase : ScriptableObject
{
	public List<AchievementData> achievements = new List<AchievementData>();

	public bool IsAchievementUnlocked(string achievementId)
	{
		return Player.instance.HasUnlockedAchievement(achievementId);
	}
}
