/*
 * Holds the speed boost prefab that SpeedBoostSpawner instantiates, plus the box size and colour
 * its editor gizmo draws.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "Level Data Objects/Speed Boost Spawn Config")]
public class SpeedBoostSpawnConfig : ScriptableObject
{
    [SerializeField]
    private GameObject speedBoostPrefab;

    [SerializeField]
    private Vector3 size = Vector3.one;

    [SerializeField]
    private Color debugColor = Color.red;


    public Vector3 GetSize()
    {
        return size;
    }

    public Color GetDebugColor()
    {
        return debugColor;
    }

    public GameObject GetSpeedBoostPrefab()
    {
        return speedBoostPrefab;
    }
}
