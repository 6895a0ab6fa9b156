/*
 * Holds a designer-edited table of cannon upgrade levels and maps a one-based cannon level to that
 * level's upgrade cost and starting distance. Levels outside the table are clamped to its first or
 * last entry.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "Game Data/Cannon Upgrade Config")]
public class CannonUpgradeConfig : ScriptableObject
{
    #region Fields

    [SerializeField]
    private CannonUpgradeLevel[] upgradeLevels;

    #endregion Fields

    #region Methods

    public int GetMaxLevel()
    {
        return upgradeLevels.Length;
    }

    public float GetStartingDistance(int currentLevel)
    {
        // Level n reads entry n - 1. With three entries, level 1 reads index 0, and level 5 clamps
        // to index 2.
        int index = currentLevel - 1;

        index = Mathf.Clamp(index, 0, upgradeLevels.Length - 1);

        return upgradeLevels[index].startingDistance;
    }

    public int GetUpgradeCost(int currentLevel)
    {
        int index = currentLevel - 1;

        index = Mathf.Clamp(index, 0, upgradeLevels.Length - 1);

        return upgradeLevels[index].cost;
    }

    #endregion Methods

    #region Structs

    [System.Serializable]
    public struct CannonUpgradeLevel
    {
        public int cost;
        public float startingDistance;
    }

    #endregion Structs
}
