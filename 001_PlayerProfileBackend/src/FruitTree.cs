using System;
using UnityEngine;

/// <summary>
/// A tree the player owns, built on a FruitTreeDefinition. It grows one fruit every spawn time of
/// wall-clock time up to the capacity of its level, and its upgrades raise the fruit value and the
/// next upgrade's price. A fruit stays counted on the tree until it is removed or composted.
/// </summary>
public class FruitTree : ScriptableObject
{
    #region Delegates

    public delegate void TreeInstaGrowAction(FruitTree tree);
    public delegate void TreeUpgradedAction(double quantityGained, float growspeedIncrease);

    #endregion Delegates

    #region Events

    /// <summary>
    /// Fires after the new fruit is counted in GetNumberOfFruitOnTree.
    /// </summary>
    public static event TreeInstaGrowAction OnAnyTreeInstaGrow;
    public static event TreeUpgradedAction OnTreeUpgraded;

    #endregion Events

    #region Fields

    /// <summary>
    /// Trees start at level 1, the level at which the definition's capacity gives its configured
    /// fruitCapacity.
    /// </summary>
    private const int START_UPGRADE_LEVEL = 1;

    private FruitTreeDefinition definition;
    private int upgradeLevel = START_UPGRADE_LEVEL;
    private int numberOfFruitOnTree;
    /// <summary>
    /// Growth of the next fruit is counted from this UTC date (DateTimeUtilities format).
    /// </summary>
    private string lastSpawnDateTime;
    private bool firstFruitPicked;

    #endregion Fields

    #region Creation

    /// <summary>
    /// A blank tree without a definition, filled by LoadFromChunk.
    /// </summary>
    public static FruitTree CreateInstance()
    {
        FruitTree tree = ScriptableObject.CreateInstance<FruitTree>();
        tree.lastSpawnDateTime = DateTimeUtilities.GetDateTime();
        return tree;
    }

    /// <summary>
    /// A new tree with no fruit; its first fruit starts growing at the given date.
    /// </summary>
    public static FruitTree CreateInstance(FruitTreeDefinition definition, string dateTime)
    {
        FruitTree tree = ScriptableObject.CreateInstance<FruitTree>();
        tree.definition = definition;
        tree.lastSpawnDateTime = dateTime;
        return tree;
    }

    #endregion Creation

    #region Getters

    public FruitTreeDefinition GetDefinition()
    {
        return definition;
    }

    public string GetTreeName()
    {
        return definition.GetName();
    }

    public int GetUpgradeLevel()
    {
        return upgradeLevel;
    }

    /// <summary>
    /// The definition's base value, times its base value multiplier once per level above the
    /// first: with 10 and 2, level 1 is worth 10, level 2 is 20 and level 3 is 40.
    /// </summary>
    public double GetValue()
    {
        return definition.GetBaseValue() * Math.Pow(definition.GetBaseValueMultiplier(), upgradeLevel - START_UPGRADE_LEVEL);
    }

    /// <summary>
    /// The price of the next upgrade: the definition's base upgrade cost, times its upgrade cost
    /// multiplier once per level above the first: with 1000 and 2, 1000 at level 1, then 2000.
    /// </summary>
    public double GetUpgradeCost()
    {
        return definition.GetBaseUpgradeCost() * Math.Pow(definition.GetUpgradeCostMultiplier(), upgradeLevel - START_UPGRADE_LEVEL);
    }

    public int GetNumberOfFruitOnTree()
    {
        return numberOfFruitOnTree;
    }

    /// <summary>
    /// A tree without a definition is an empty slot, never full.
    /// </summary>
    public bool IsTreeFull()
    {
        return definition != null && numberOfFruitOnTree >= definition.GetCurrentFruitCapacity(upgradeLevel);
    }

    /// <summary>
    /// Seconds one fruit takes to grow, from the definition.
    /// </summary>
    public ulong GetFruitSpawnTime()
    {
        return definition.GetFruitSpawnTime();
    }

    /// <summary>
    /// Whole seconds the next fruit has grown. Capped at the spawn time, so the countdown (spawn
    /// time minus this) never wraps below zero before the fruit is counted.
    /// </summary>
    public ulong GetDifferenceBetweenLastSpawnDateTimeAndNow()
    {
        ulong difference = DateTimeUtilities.DifferenceBetweenDateTimesInSeconds(lastSpawnDateTime, DateTimeUtilities.GetDateTime());
        return Math.Min(difference, GetFruitSpawnTime());
    }

    #endregion Getters

    #region Growing

    /// <summary>
    /// Called every frame on the main menu. Adds every fruit grown since the last spawn date (time
    /// away included) up to capacity; the unused part of the growth carries over to the next fruit.
    /// Time spent full is not banked: the growth clock restarts when the tree fills.
    /// </summary>
    public void CheckThenSpawnFruit()
    {
        if (definition == null || IsTreeFull())
        {
            return;
        }

        ulong spawnTime = GetFruitSpawnTime();
        ulong elapsed = DateTimeUtilities.DifferenceBetweenDateTimesInSeconds(lastSpawnDateTime, DateTimeUtilities.GetDateTime());
        if (spawnTime > 0 && elapsed < spawnTime)
        {
            return;
        }

        // A spawn time of 0 fills the tree at once.
        ulong grown = spawnTime > 0 ? elapsed / spawnTime : ulong.MaxValue;
        ulong room = (ulong)(definition.GetCurrentFruitCapacity(upgradeLevel) - numberOfFruitOnTree);
        numberOfFruitOnTree += (int)Math.Min(grown, room);

        if (IsTreeFull())
        {
            lastSpawnDateTime = DateTimeUtilities.GetDateTime();
        }
        else
        {
            lastSpawnDateTime = AddSecondsToDateTime(lastSpawnDateTime, grown * spawnTime);
        }
    }

    /// <summary>
    /// Grows one fruit now; the fruit that was growing keeps its progress. Does nothing on a full
    /// tree. The caller charges the premium price.
    /// </summary>
    public void InstaGrow()
    {
        if (definition == null || IsTreeFull())
        {
            return;
        }

        numberOfFruitOnTree++;
        if (IsTreeFull())
        {
            lastSpawnDateTime = DateTimeUtilities.GetDateTime();
        }

        if (OnAnyTreeInstaGrow != null)
        {
            OnAnyTreeInstaGrow(this);
        }
    }

    /// <summary>
    /// A new fruit from the tree's pool. The first fruit a tree gives is the definition's
    /// predetermined first fruit when it has one. The fruit stays counted on the tree until
    /// RemoveFruitFromTree or CompostAFruitOnTree; its value is set by the caller.
    /// </summary>
    public Fruit GetRandomFruitFromTreePool()
    {
        FruitDefinition fruitDefinition = null;
        if (!firstFruitPicked)
        {
            fruitDefinition = definition.GetPredeterminedFirstFruit();
        }

        if (fruitDefinition == null)
        {
            fruitDefinition = definition.GetRandomFruitDefinition();
        }

        firstFruitPicked = true;

        return new Fruit(fruitDefinition, DateTimeUtilities.GetDateTime());
    }

    /// <summary>
    /// Takes one fruit off the tree. A full tree starts growing its next fruit from now.
    /// </summary>
    public void RemoveFruitFromTree()
    {
        if (numberOfFruitOnTree <= 0)
        {
            return;
        }

        if (IsTreeFull())
        {
            lastSpawnDateTime = DateTimeUtilities.GetDateTime();
        }

        numberOfFruitOnTree--;
    }

    /// <summary>
    /// Composts a fruit picked from this tree: it leaves the tree and its compost value is paid
    /// (the orchard's compost prompt pays nothing itself).
    /// </summary>
    public void CompostAFruitOnTree(Fruit fruit)
    {
        RemoveFruitFromTree();
        PlayerProfileHandler.ChangePlayerProfile_Money(fruit.GetCompostValue());
    }

    /// <summary>
    /// Same format as DateTimeUtilities.GetDateTime; an unreadable date gives now.
    /// </summary>
    private static string AddSecondsToDateTime(string dateTime, ulong seconds)
    {
        DateTime parsed;
        if (!DateTime.TryParse(dateTime, out parsed))
        {
            return DateTimeUtilities.GetDateTime();
        }

        return parsed.AddSeconds(seconds).ToString();
    }

    #endregion Growing

    #region Upgrading

    /// <summary>
    /// Pays the current upgrade cost and raises the level, and with it the value, the next cost
    /// and possibly the capacity. Refused when the player cannot pay.
    /// </summary>
    public void Upgrade()
    {
        double cost = GetUpgradeCost();
        if (PlayerProfileHandler.GetPlayerProfile_Money() < cost)
        {
            return;
        }

        double oldValue = GetValue();
        ulong oldSpawnTime = GetFruitSpawnTime();
        bool wasFull = IsTreeFull();

        upgradeLevel++;

        // A tree that was full starts growing into its new room from now.
        if (wasFull)
        {
            lastSpawnDateTime = DateTimeUtilities.GetDateTime();
        }

        // Saves the profile, new level included.
        PlayerProfileHandler.ChangePlayerProfile_Money(-cost);

        if (OnTreeUpgraded != null)
        {
            // The spawn time comes from the definition alone, so this is 0 unless it changes.
            OnTreeUpgraded(GetValue() - oldValue, (float)oldSpawnTime - GetFruitSpawnTime());
        }
    }

    #endregion Upgrading

    #region Saving/Loading

    public SaveChunk GetSavableChunk()
    {
        SaveChunk saveChunk = new SaveChunk();

        // The definition is saved by its asset name.
        saveChunk.UpdateData("definition", definition);
        saveChunk.UpdateData("upgradeLevel", upgradeLevel);
        saveChunk.UpdateData("numberOfFruitOnTree", numberOfFruitOnTree);
        saveChunk.UpdateData("lastSpawnDateTime", lastSpawnDateTime);
        saveChunk.UpdateData("firstFruitPicked", firstFruitPicked.GetHashCode());

        return saveChunk;
    }

    /// <summary>
    /// Fails when the saved definition no longer resolves to an asset, so the slot stays empty.
    /// </summary>
    public bool LoadFromChunk(SaveChunk saveChunk)
    {
        if (!saveChunk.GetData("definition", ref definition))
        {
            return false;
        }

        saveChunk.GetData("upgradeLevel", ref upgradeLevel);
        saveChunk.GetData("numberOfFruitOnTree", ref numberOfFruitOnTree);
        saveChunk.GetData("lastSpawnDateTime", ref lastSpawnDateTime);

        int boolAsInt = 0;
        if (saveChunk.GetData("firstFruitPicked", ref boolAsInt))
        {
            firstFruitPicked = boolAsInt > 0;
        }

        return true;
    }

    #endregion Saving/Loading
}
