using UnityEngine;

/// <summary>
/// Master list of daily mission rewards.
/// </summary>
public class DailyMissionRewards : ScriptableObject
{
    /// <summary>
    /// Struct to store reward specific data
    /// </summary>
    [System.Serializable]
    public class DailyMissionReward
    {
        /// <summary>
        /// Whether the reward is in rainbow coins or riddler eggs
        /// </summary>
        public DailyMissionRewardType rewardType;
        /// <summary>
        /// The amount of coins or eggs
        /// </summary>
        public int rewardAmount;
    }

    /// <summary>
    /// List of daily mission reward types
    /// </summary>
    [System.Serializable]
    public enum DailyMissionRewardType
    {
        /// <summary>
        /// Values are serialized by position, so adding entries only at the end keeps existing
        /// assets' reward types.
        /// </summary>
        RainbowCoins,
        RiddlerEggs
    }

    /// <summary>
    /// Array of daily mission rewards
    /// </summary>
    [SerializeField]
    private DailyMissionReward[] _rewards = new DailyMissionReward[5];
    /// <summary>
    /// Array of daily mission rewards
    /// </summary>
    public DailyMissionReward[] rewards
    {
        get
        {
            // The array itself is returned, so callers who change its elements change the asset's
            // data.
            return _rewards;
        }
    }
}
