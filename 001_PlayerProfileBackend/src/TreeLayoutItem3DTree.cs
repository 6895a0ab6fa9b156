/*
 * Supplies the fruit spawn anchors that a tree model prefab has set.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class TreeLayoutItem3DTree : MonoBehaviour
{
    [SerializeField] private RectTransform[] fruitUISpawnPositions;

    public RectTransform[] GetFruitUISpawnPositions()
    {
        if(fruitUISpawnPositions != null)
        {
            // Callers get a copy, so the serialized array can't be altered; if it is unset they
            // get an empty array after an error log.
            return (RectTransform[])fruitUISpawnPositions.Clone();
        }

        Debug.LogError("This TreeLayoutItem3DTree does not have any Fruit UI Spawn Positions setup!");
        return new RectTransform[0];
    }
}
