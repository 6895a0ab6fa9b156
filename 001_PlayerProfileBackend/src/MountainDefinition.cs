/*
 * Describes a mountain's tree store tier list and its tree slots, where one serialized list gives
 * both the number of slots and each slot's price. A missing tier list is replaced on demand by a
 * runtime instance with default values, and that instance is kept for later calls.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(menuName = "Game Data/Mountain Definition")]
public class MountainDefinition : ScriptableObject
{
    #region Fields

    [SerializeField]
    private TreeStoreTierListDefinition treeStoreTierList;

    /// <summary>
    /// One entry per slot, holding that slot's price. For example, [0, 100, 250] gives a capacity
    /// of 3, and slot index 2 costs 250.
    /// </summary>
    [SerializeField]
    private List<int> treeSlotCapacityAndPrice = new List<int>();

    #endregion Fields

    #region Methods

    public int GetTreeSlotCapacity()
    {
        return treeSlotCapacityAndPrice.Count;
    }

    public int GetTreeSlotPriceAtIndex(int index)
    {
        return treeSlotCapacityAndPrice[index];
    }

    public TreeStoreTierListDefinition GetTreeStoreTierList()
    {
        if(treeStoreTierList == null)
        {
            treeStoreTierList = (TreeStoreTierListDefinition)ScriptableObject.CreateInstance(typeof(TreeStoreTierListDefinition));
        }

        return treeStoreTierList;
    }

    #endregion Methods
}
