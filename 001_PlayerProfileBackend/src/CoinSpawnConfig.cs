/*
 * Asset naming the coin prefab, the coins per meter of path, and how many pooled coins to request.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "Level Data Objects/Coin Spawn Config")]
public class CoinSpawnConfig : ScriptableObject
{
    [SerializeField]
    public GameObject coinPrefab;
    [SerializeField][Tooltip("Coins Spawned per Meter")]
    public float spawnDensity = 1f;
    [SerializeField]
    public int poolSize = 50;
}
