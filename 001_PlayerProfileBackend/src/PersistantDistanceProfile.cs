/*
 * Holds the cannon's upgrade level, starting at 1, and derives the rest from it. Upgrade cost and
 * starting distance come from the CannonUpgradeConfig asset, and biomes come from the
 * WorldBiomeLineUp asset, looked up by the current starting distance. Both assets are loaded
 * together on first use. Only the level is saved, and LevelUpCannon raises a static event shared
 * by all instances.
 */
using UnityEngine;

public class PersistantDistanceProfile
{
    #region Delegates

    public delegate void CannonLeveledUpAction();

    #endregion Delegates

    #region Events

    public static event CannonLeveledUpAction OnCannonUpgraded;

    #endregion Events

    #region Fields

    private bool configsLoaded;

    private CannonUpgradeConfig upgradeConfig;

    private WorldBiomeLineUp biomeLineUp;

    private int currentCannonLevel = 1;

    #endregion Fields

    #region Methods

    public int GetCurrentCannonLevel()
    {
        return currentCannonLevel;
    }

    /// <summary>
    /// The level is raised without checking IsMaxLevel. Beyond the table's end, the config's
    /// clamping keeps returning the last level's cost and distance.
    /// </summary>
    public void LevelUpCannon()
    {
        currentCannonLevel++;

        OnCannonUpgraded?.Invoke();
    }

    public int GetCurrentUpgradeCost()
    {
        CheckForConfigsLoaded();

        return upgradeConfig.GetUpgradeCost(currentCannonLevel);
    }

    /// <summary>
    /// The max level equals the table's entry count, because level n reads entry n - 1; with 5
    /// entries, level 5 is the max.
    /// </summary>
    public bool IsMaxLevel()
    {
        CheckForConfigsLoaded();

        return currentCannonLevel >= upgradeConfig.GetMaxLevel();
    }

    public float GetCurrentStartingDistance()
    {
        CheckForConfigsLoaded();

        return upgradeConfig.GetStartingDistance(currentCannonLevel);
    }

    /// <summary>
    /// At the max level there is no next entry, so this returns the current level's distance.
    /// </summary>
    public float GetNextLevelStartingDistance()
    {
        CheckForConfigsLoaded();

        if (currentCannonLevel < upgradeConfig.GetMaxLevel())
        {
            return upgradeConfig.GetStartingDistance(currentCannonLevel + 1);
        }

        return upgradeConfig.GetStartingDistance(currentCannonLevel);
    }

    /// <summary>
    /// Returns the cumulative end of the biome that holds the current starting distance, an
    /// absolute distance, or positive infinity past the last biome.
    /// </summary>
    public float GetDistanceToNextBiome()
    {
        CheckForConfigsLoaded();

        return biomeLineUp.GetDistanceToNextBiome(GetCurrentStartingDistance());
    }

    public BiomeDefinition GetTutorialBiome()
    {
        CheckForConfigsLoaded();

        return biomeLineUp.GetTutorialBiome();
    }

    public BiomeDefinition GetCurrentBiome()
    {
        CheckForConfigsLoaded();

        return biomeLineUp.GetStartingBiome(GetCurrentStartingDistance());
    }

    public BiomeDefinition GetUpcomingBiome()
    {
        CheckForConfigsLoaded();

        return biomeLineUp.GetUpcomingBiome(GetCurrentStartingDistance());
    }

    private void CheckForConfigsLoaded()
    {
        if (!configsLoaded)
        {
            upgradeConfig = AssetLoader.LoadCannonUpgradeConfig();
            biomeLineUp = AssetLoader.LoadWorldBiomeLineUp();

            configsLoaded = true;
        }
    }

    #endregion Methods

    #region Saving/Loading

    public SaveChunk GetSavableChunk()
    {
        SaveChunk saveChunk = new SaveChunk();

        saveChunk.UpdateData("currentCannonLevel", currentCannonLevel);

        return saveChunk;
    }

    public void LoadFromChunk(SaveChunk saveChunk)
    {
        // Loading sets the level directly, so OnCannonUpgraded is not raised.
        saveChunk.GetData("currentCannonLevel", ref currentCannonLevel);
    }

    #endregion Saving/Loading
}
