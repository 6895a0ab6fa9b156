/*
 * Each SpawnObject call instantiates the config's speed boost prefab at this object's pose,
 * parented to it so it is destroyed along with it. The gizmo previews the config's box in local
 * space.
 */
using UnityEngine;

public class SpeedBoostSpawner : MonoBehaviour, IGameplayObjectSpawner
{
    [SerializeField]
    private SpeedBoostSpawnConfig spawnConfig;

    public void SpawnObject()
    {
        SpawnBoost();
    }

    private void SpawnBoost()
    {
        Instantiate(spawnConfig.GetSpeedBoostPrefab(), transform.position, transform.rotation, transform);
    }

    private void OnDrawGizmos()
    {
        if (spawnConfig)
        {
            Gizmos.color = spawnConfig.GetDebugColor();
            Gizmos.matrix = transform.localToWorldMatrix;
            Gizmos.DrawCube(Vector3.zero, spawnConfig.GetSize());
        }
    }
}
