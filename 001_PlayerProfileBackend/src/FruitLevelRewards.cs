using UnityEngine;

/// <summary>
/// Rewards for a fruit type's challenge level (1..10, from ChallengeProgressProfile). Every level
/// gained above 1 adds a fixed step of the base max health and of the base decay time (a longer
/// decay time drains health more slowly).
/// </summary>
public static class FruitLevelRewards
{
    // 5% of the base value is added per level gained above 1 (+45% at level 10).
    private const float HEALTH_STEP_PER_LEVEL = 0.05f;
    private const float DECAY_TIME_STEP_PER_LEVEL = 0.05f;

    private static int GetLevelsGained(FruitTypes fruitType)
    {
        return PlayerProfileHandler.GetChallengeProfile().GetProgress(fruitType).GetCurrentLevel() - 1;
    }

    public static float GetModifiedHealth(FruitTypes fruitType, float baseMaxHealth)
    {
        return baseMaxHealth * (1f + HEALTH_STEP_PER_LEVEL * GetLevelsGained(fruitType));
    }

    public static float GetModifiedDecayTime(FruitTypes fruitType, float baseHealthLossTime)
    {
        return baseHealthLossTime * (1f + DECAY_TIME_STEP_PER_LEVEL * GetLevelsGained(fruitType));
    }

    /// <summary>
    /// Term describing the reward for finishing the given level, e.g. "LevelRewards/LR_Level3".
    /// </summary>
    public static string GetRewardLocalizationKeyForLevelGain(int level)
    {
        return "LevelRewards/LR_Level" + level;
    }
}
