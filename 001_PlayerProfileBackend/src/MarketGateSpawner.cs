/*
 * On Start, places a randomly chosen market gate as a child at this spawner's position and
 * rotation and gives it the exit point in world space.
 */
using UnityEngine;

public class MarketGateSpawner : MonoBehaviour
{
    [SerializeField] MarketGateSpawnConfig spawnConfig;
    /// <summary>
    /// Stored as an offset from this transform's position, without rotation, so moving the spawner
    /// moves the exit point; the setter and getter convert to and from world space.
    /// </summary>
    [SerializeField, HideInInspector] private Vector3 exitPoint;

    private void Reset()
    {
        exitPoint = Vector3.zero;
    }

    private void Start()
    {
        SpawnGate();
    }

    private void SpawnGate()
    {
        GameObject gate = Instantiate(spawnConfig.GetMarketGatePrefab(), transform.position, transform.rotation, transform);

        MarketEntryPoint marketEntryPoint = gate.GetComponent<MarketEntryPoint>();
        marketEntryPoint.SetExitPoint(GetExitPoint());
    }

    private void OnDrawGizmos()
    {
        Gizmos.color = Color.red;
        Gizmos.DrawWireSphere(GetExitPoint(), 0.5f);
        Gizmos.matrix = transform.localToWorldMatrix;
        Gizmos.DrawCube(Vector3.up * 1.5f, Vector3.one * 3);
    }

    public void SetExitPoint(Vector3 value)
    {
        exitPoint = value - transform.position;
    }

    public Vector3 GetExitPoint()
    {
        return transform.position + exitPoint;
    }
}
