/*
 * Asset describing a pick-up: its prefab, the size of its object pool, the height above ground
 * that spawners snap to, and the editor gizmo color.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "Level Data Objects/Pick Up Spawn Config")]
public class PickUpSpawnConfig : ScriptableObject
{
    [SerializeField] private GameObject pickUpPrefab;
    [SerializeField] private Color gizmoColor;
    [SerializeField] private int poolSize = 5;
    [SerializeField] private float defaultHeightFromGround = 1;

    public Color GetGizmoColor()
    {
        return gizmoColor;
    }

    public float GetDefaultHeightFromGround()
    {
        return defaultHeightFromGround;
    }

    public GameObject GetPickUpPrefab()
    {
        return pickUpPrefab;
    }

    public int GetPoolSize()
    {
        return poolSize;
    }
}
