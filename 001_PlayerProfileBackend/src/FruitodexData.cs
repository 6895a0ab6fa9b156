using UnityEngine;

/// <summary>
/// The Fruitodex: one FruitGroup per fruit type, stored in FruitTypes order so a group is found
/// by its type's value.
/// </summary>
[CreateAssetMenu(menuName = "Game Data/Fruitodex Data")]
public class FruitodexData : ScriptableObject
{
    [SerializeField] private FruitGroup[] fruitGroups = new FruitGroup[0];

    public int GetNumberOfFruitGroups()
    {
        return fruitGroups.Length;
    }

    public FruitGroup GetFruitGroup(FruitTypes fruitType)
    {
        return fruitGroups[(int)fruitType];
    }
}
