using System;

/// <summary>
/// One achievement: its id (also the key of its title, and with "_DESC" of its description) and
/// the name of its icon sprite.
/// </summary>
[Serializable]
public class AchievementData
{
	public string id;
	public string icon;
}
