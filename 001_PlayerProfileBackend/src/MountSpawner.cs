/*
 * Spawns the player's equipped mount of the configured category when asked for gameplay objects
 * and stands it on the ground below. Once mounted, the mount is unparented, and mounting the one
 * keyed MN_UFO unlocks an achievement.
 */
using UnityEngine;

public class MountSpawner : MonoBehaviour, IGameplayObjectSpawner
{
    [SerializeField] private MountSpawnConfig spawnConfig;
    private Transform spawnedMount;

    private string mountName;

    public MountTypes GetMountClassification()
    {
        return spawnConfig.GetMountClassification();
    }

    public void SpawnObject()
    {
        SpawnMount();
    }

    void SpawnMount()
    {
        Vector3 spawnPosition = GetSpawnPosition();
        var mount = PlayerProfileHandler.GetMountUnlockProfile().GetEquippedMount(spawnConfig.GetMountClassification());
        var mountPrefab = mount.mountPrefab;
        // The mount starts as a child of this spawner.
        spawnedMount = Instantiate(mountPrefab, spawnPosition, transform.rotation, transform).transform;
        
        mountName = mount.nameLocalizationKey;

        MountBase mountBase = spawnedMount.GetComponent<MountBase>();
        if (mountBase)
        {
            mountBase.OnMounted += OnMounted;
        }
    }

    Vector3 GetSpawnPosition()
    {
        Vector3 ret = transform.position;

        RaycastHit hit;
        // The ray starts 5 units above and is 10 long, so it finds ground from 5 above to 5 below;
        // on a miss, the spawner position is used without the offset.
        if (Physics.Raycast(transform.position + Vector3.up * 5, Vector3.down, out hit, 10, PhysicsUtilities.GetGroundCheckMask()))
        {
            ret = hit.point;
            ret += spawnConfig.GetSpawnOffset();
        }

        return ret;
    }

    void OnMounted()
    {
        if (spawnedMount != null)
        {
            // Once ridden, detaching keeps the mount from following this spawner's hierarchy or
            // being destroyed with it.
            spawnedMount.SetParent(null);
            CheckAchievment();
        }
    }

    void OnDrawGizmos()
    {
        Gizmos.color = Color.green;
        Gizmos.matrix = transform.localToWorldMatrix;
        Gizmos.DrawCube(Vector3.zero, new Vector3(2.0f, 1.5f, 2.6f));
    }

    void CheckAchievment()
    {
        if (mountName == "MN_UFO")
        {
            AchievementHandler.UnlockAchievement(AchievementTypes.FlyInUFO);
        }
    }
}
