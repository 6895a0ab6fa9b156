/*
 * Asset giving a mount spawner its mount category and the offset added to the ground point where
 * the mount stands.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "Level Data Objects/Mount Spawn Config")]
public class MountSpawnConfig : ScriptableObject
{
    [SerializeField] Vector3 spawnOffset;
    [SerializeField] private MountTypes mountClassification;

    public Vector3 GetSpawnOffset()
    {
        return spawnOffset;
    }

    public MountTypes GetMountClassification()
    {
        return mountClassification;
    }
}
