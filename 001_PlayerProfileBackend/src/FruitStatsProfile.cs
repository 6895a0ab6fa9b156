using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Lifetime statistics of the fruit the player has rolled (per fruit type, plus the longest and
/// total distance), and the Fruitodex record of discovered fruit, keyed by fruit type and
/// definition name.
/// </summary>
public class FruitStatsProfile
{
    /// <summary>
    /// Totals of every finished roll with fruit of one type.
    /// </summary>
    public class FruitStats
    {
        public float metersTravelled;
        public int scrapCollected;
        public int mountsUsed;
    }

    #region Fields

    private FruitStats[] stats;
    private float longestDistanceTravelled;
    private float totalDistanceTravelled;
    private Dictionary<FruitTypes, List<string>> discoveredFruit = new Dictionary<FruitTypes, List<string>>();

    #endregion Fields

    public FruitStatsProfile()
    {
        // One entry per FruitTypes value, indexed by that value.
        stats = new FruitStats[Enum.GetNames(typeof(FruitTypes)).Length];
        for (int i = 0; i < stats.Length; i++)
        {
            stats[i] = new FruitStats();
        }
    }

    #region Stats

    /// <summary>
    /// Adds the run that just finished to the equipped fruit type's totals and to the distance
    /// records. The run's figures are read from PlayerScoreTracker before it is torn down.
    /// </summary>
    public void UpdateFruitStats()
    {
        Fruit equippedFruit = PlayerCharacter.GetEquippedFruit();
        if (equippedFruit == null || equippedFruit.GetDefinition() == null)
        {
            Debug.LogWarning("No equipped fruit; fruit stats not updated.");
            return;
        }

        float distance = PlayerScoreTracker.GetDistanceTravelled();

        FruitStats typeStats = GetStats(equippedFruit.GetDefinition().GetFruitType());
        typeStats.metersTravelled += distance;
        typeStats.scrapCollected += PlayerScoreTracker.GetScrapCollected();
        typeStats.mountsUsed += PlayerScoreTracker.GetMountsEntered();

        totalDistanceTravelled += distance;
        if (distance > longestDistanceTravelled)
        {
            longestDistanceTravelled = distance;
        }
    }

    public FruitStats GetStats(FruitTypes fruitType)
    {
        return stats[(int)fruitType];
    }

    public float GetTotalDistanceTraveled()
    {
        return totalDistanceTravelled;
    }

    public float GetLongestDistanceTravelled()
    {
        return longestDistanceTravelled;
    }

    #endregion Stats

    #region Discovery

    /// <summary>
    /// Records a fruit as discovered under its type and asset name; a repeat changes nothing.
    /// </summary>
    public void UpdateFruitDiscovery(FruitDefinition definition)
    {
        if (HasDiscoveredFruit(definition.GetFruitType(), definition.name))
        {
            return;
        }

        List<string> names;
        if (!discoveredFruit.TryGetValue(definition.GetFruitType(), out names))
        {
            names = new List<string>();
            discoveredFruit.Add(definition.GetFruitType(), names);
        }

        names.Add(definition.name);
    }

    public bool HasDiscoveredFruit(FruitTypes fruitType, string discoveryName)
    {
        List<string> names;
        return discoveredFruit.TryGetValue(fruitType, out names) && names.Contains(discoveryName);
    }

    public bool HasDiscoveredFruitType(FruitTypes fruitType)
    {
        List<string> names;
        return discoveredFruit.TryGetValue(fruitType, out names) && names.Count > 0;
    }

    /// <summary>
    /// Counts the group's Fruitodex entries whose discovery name has been recorded.
    /// </summary>
    public int NumberOfFruitInGroupDiscovered(FruitGroup group)
    {
        int count = 0;
        FruitData[] fruitInGroup = group.GetFruitInGroup();
        for (int i = 0; i < fruitInGroup.Length; i++)
        {
            if (HasDiscoveredFruit(group.GetFruitType(), fruitInGroup[i].discoveryName))
            {
                count++;
            }
        }

        return count;
    }

    public int GetTotalFruitDiscovered()
    {
        int count = 0;
        foreach (List<string> names in discoveredFruit.Values)
        {
            count += names.Count;
        }

        return count;
    }

    #endregion Discovery

    #region Saving/Loading

    public SaveChunk GetSavableChunk()
    {
        SaveChunk saveChunk = new SaveChunk();

        saveChunk.UpdateData("longestDistanceTravelled", (double)longestDistanceTravelled);
        saveChunk.UpdateData("totalDistanceTravelled", (double)totalDistanceTravelled);

        foreach (FruitTypes ft in Enum.GetValues(typeof(FruitTypes)))
        {
            FruitStats typeStats = GetStats(ft);
            saveChunk.UpdateData(ft.ToString() + "_metersTravelled", (double)typeStats.metersTravelled);
            saveChunk.UpdateData(ft.ToString() + "_scrapCollected", typeStats.scrapCollected);
            saveChunk.UpdateData(ft.ToString() + "_mountsUsed", typeStats.mountsUsed);
        }

        foreach (KeyValuePair<FruitTypes, List<string>> kvp in discoveredFruit)
        {
            saveChunk.UpdateData(kvp.Key.ToString() + "_discovered", kvp.Value.ToArray());
        }

        return saveChunk;
    }

    /// <summary>
    /// Missing keys leave the fresh profile's zeros in place.
    /// </summary>
    public void LoadFromSaveChunk(SaveChunk saveChunk)
    {
        double loadedDouble = 0;
        if (saveChunk.GetData("longestDistanceTravelled", ref loadedDouble))
        {
            longestDistanceTravelled = (float)loadedDouble;
        }
        if (saveChunk.GetData("totalDistanceTravelled", ref loadedDouble))
        {
            totalDistanceTravelled = (float)loadedDouble;
        }

        foreach (FruitTypes ft in Enum.GetValues(typeof(FruitTypes)))
        {
            FruitStats typeStats = GetStats(ft);
            if (saveChunk.GetData(ft.ToString() + "_metersTravelled", ref loadedDouble))
            {
                typeStats.metersTravelled = (float)loadedDouble;
            }
            saveChunk.GetData(ft.ToString() + "_scrapCollected", ref typeStats.scrapCollected);
            saveChunk.GetData(ft.ToString() + "_mountsUsed", ref typeStats.mountsUsed);

            string[] names = null;
            if (saveChunk.GetData(ft.ToString() + "_discovered", ref names))
            {
                discoveredFruit[ft] = new List<string>(names);
            }
        }
    }

    #endregion Saving/Loading
}
