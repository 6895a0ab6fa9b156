/*
 * Asset holding market gate prefabs; each request returns one picked at random from any index 0 to
 * Length - 1.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "Level Data Objects/Market Gate Spawn Config")]
public class MarketGateSpawnConfig : ScriptableObject
{
    [SerializeField] private GameObject[] marketGatePrefabs;

    public GameObject GetMarketGatePrefab()
    {
        return marketGatePrefabs[Random.Range(0, marketGatePrefabs.Length)];
    }
}
