/*
 * Holds one tree's tuning as an editable asset: its look (sprite, prefab, colours), its localised
 * name key, its purchase cost, the weighted pool its fruit is drawn from, its spawn time, its
 * capacity, and the value and upgrade-cost parameters. Other code reads and writes these through
 * getters and setters. The fruit pool can be read either as a whole list of fruit definitions or
 * as one weighted random pick. Capacity is not stored per level; it is worked out from the upgrade
 * level with a fixed-exponent power curve.
 */
using System.Collections.Generic;
using UnityEngine;
using OddRandomDrop;
using I2.Loc;

[CreateAssetMenu(menuName = "Definition Objects/Fruit Tree Definition")]
public class FruitTreeDefinition : ScriptableObject
{
    /// <summary>
    /// Exponent for the capacity curve in GetCurrentFruitCapacity; a fifth root makes capacity rise
    /// very slowly with level.
    /// </summary>
    private const float TREE_CAPACITY_MULTIPLIER = 0.2f;

    [SerializeField] private Sprite sprite;
    [SerializeField] private TreeLayoutItem3DTree treePrefab;
    [SerializeField] private Color treeFruitFillColor;
    [SerializeField] private Color treeFruitBackgroundColor;
    [SerializeField] private Color treeLeafColor;
    [SerializeField] private Color treeSecondaryLeafColor;
    /// <summary>
    /// Only the tail of the key; GetName and GetLocalizationKey put "TreeNames/" in front, so the
    /// default becomes "TreeNames/TN_".
    /// </summary>
    [SerializeField] private string nameLocalizationKey = "TN_";

    /// <summary>
    /// May be left empty in the asset, in which case GetPredeterminedFirstFruit returns null.
    /// </summary>
    [SerializeField] private FruitDefinition predeterminedFirstFruit;
    [SerializeField] private double purchaseCost = 100.0f;
    /// <summary>
    /// The casts in GetFruitPool and GetRandomFruitDefinition expect every drop object in this
    /// table to be a FruitDefinition.
    /// </summary>
    [SerializeField, RandomDropTableTypeRestriction(typeof(FruitDefinition))]
    private RandomDropTable fruitPool = new RandomDropTable();
    [SerializeField] private ulong fruitSpawnTime = 60;
    /// <summary>
    /// Base capacity, reached at upgrade level 1; the real capacity per level comes from
    /// GetCurrentFruitCapacity.
    /// </summary>
    [SerializeField] private int fruitCapacity = 4;
    [SerializeField] private double baseValue = 10.0f;
    [SerializeField] private double baseValueMultiplier = 2.0f;
    [SerializeField] private double baseUpgradeCost = 1000.0f;
    [SerializeField] private double upgradeCostMultiplier = 2.0f;

    #region Getters and Setters

    public double GetPurchaseCost()
    {
        return purchaseCost;
    }

    public void SetPurchaseCost(double value)
    {
        purchaseCost = value;
    }

    public Sprite GetSprite()
    {
        return sprite;
    }

    public List<FruitDefinition> GetFruitPool()
    {
        // Copies the table's drop objects into a new list and casts each one, so callers get their
        // own list of every entry.
        List<Object> dropObjectList = new List<Object>(fruitPool.GetDropObjects());
        List<FruitDefinition> castedList = new List<FruitDefinition>();
        for (int i = 0; i < dropObjectList.Count; i++)
        {
            castedList.Add((FruitDefinition)dropObjectList[i]);
        }

        return castedList;
    }

    public FruitDefinition GetRandomFruitDefinition()
    {
        return (FruitDefinition)fruitPool.GetRandomDrop();
    }

    public FruitDefinition GetPredeterminedFirstFruit()
    {
        if (predeterminedFirstFruit != null)
        {
            return predeterminedFirstFruit;
        }

        return null;
    }

    public ulong GetFruitSpawnTime()
    {
        return fruitSpawnTime;
    }

    public void SetFruitSpawnTime(ulong value)
    {
        fruitSpawnTime = value;
    }

    public int GetCurrentFruitCapacity(int currentUpgradeLevel)
    {
        // Level to the power 0.2, plus base capacity minus one. With a base of 4: level 0 gives 0
        // + 3 = 3; level 1 gives 1 + 3 = 4; level 7 gives about 4.48, which rounds to 4; level 8
        // gives about 4.52, which rounds to 5; level 32 gives 2 + 3 = 5.
        float currentcapacity = Mathf.Pow(currentUpgradeLevel, TREE_CAPACITY_MULTIPLIER) + (fruitCapacity - 1);
        return Mathf.RoundToInt(currentcapacity);
    }

    /// <summary>
    /// Sets the base capacity used by the curve above, not the value returned for any given level.
    /// </summary>
    public void SetFruitSpawnCapacity(int value)
    {
        fruitCapacity = value;
    }

    public double GetBaseValue()
    {
        return baseValue;
    }

    public void SetBaseValue(double value)
    {
        baseValue = value;
    }

    public double GetBaseValueMultiplier()
    {
        return baseValueMultiplier;
    }

    public void SetBaseValueMultiplier(double value)
    {
        baseValueMultiplier = value;
    }

    public double GetBaseUpgradeCost()
    {
        return baseUpgradeCost;
    }

    public void SetBaseUpgradeCost(double value)
    {
        baseUpgradeCost = value;
    }

    public double GetUpgradeCostMultiplier()
    {
        return upgradeCostMultiplier;
    }

    public void SetUpgradeCostMultiplier(double value)
    {
        upgradeCostMultiplier = value;
    }

    public TreeLayoutItem3DTree GetPrefab()
    {
        return treePrefab;
    }

    public Color GetTreeFruitFillColor()
    {
        return treeFruitFillColor;
    }

    public Color GetTreeFruitBackgroundColor()
    {
        return treeFruitBackgroundColor;
    }

    public Color GetTreeLeafColor()
    {
        return treeLeafColor;
    }

    public Color GetTreeSecondaryLeafColor()
    {
        return treeSecondaryLeafColor;
    }

    public string GetName()
    {
        // Looks up the translation for the same full key that GetLocalizationKey returns.
        string nameToReturn = LocalizationManager.GetTranslation("TreeNames/" + nameLocalizationKey);
        return nameToReturn;
    }

    public string GetLocalizationKey()
    {
        return "TreeNames/" + nameLocalizationKey;
    }

    #endregion
}
