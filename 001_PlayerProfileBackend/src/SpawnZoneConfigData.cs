/*
 * Tuning for SpawnZone: the object to use before a biome prefab is known, placement offset and
 * random tilt, the ground layers the raycast hits, pool size, cell spacing and per-cell spawn
 * chance.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "Level Data Objects/Spawn Zone Config")]
public class SpawnZoneConfigData : ScriptableObject
{
    [SerializeField]
    public GameObject fallbackObject;

    [SerializeField]
    public Vector3 spawnOffset;

    [SerializeField]
    public LayerMask groundCheckMask;

    [SerializeField]
    public Vector3 randomRotation;

    [SerializeField]
    public Color debugColor = Color.white;

    [SerializeField]
    public int poolSize = 600;

    [SerializeField]
    public float objectPadding = 1f;

    [SerializeField, Range(0f, 1f)]
    public float density = 0.25f;
}
