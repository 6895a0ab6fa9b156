/*
 * An asset holding two serialised lists of mount info, one for land mounts and one for gliding
 * mounts; the getters return the stored arrays themselves, not copies.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "Game Data/Mount Dictionary")]
public class MountDictionary : ScriptableObject
{
    #region Variables

    [SerializeField] private MountInfo[] landMounts;
    [SerializeField] private MountInfo[] glidingMounts;

    #endregion

    #region Getters and Setters

    public MountInfo[] GetLandMounts()
    {
        return landMounts;
    }

    public MountInfo[] GetGlidingMounts()
    {
        return glidingMounts;
    }

    #endregion
}
