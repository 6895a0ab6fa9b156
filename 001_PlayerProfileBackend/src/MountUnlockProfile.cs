/*
 * Tracks which land and gliding mounts the player has unlocked and which one of each is equipped.
 * Only integer ids are stored; they are turned into mount data through a dictionary asset that is
 * loaded on the first lookup. In most methods, MountTypes.Standard selects the land list or field
 * and any other type selects the gliding one, but IsMountUnlocked tests for Glider and defaults to
 * land. The id lists and equipped ids round-trip through a SaveChunk under fixed string keys, so
 * GetSavableChunk and LoadFromChunk must use the same names.
 */
using System.Collections.Generic;
using UnityEngine;


public class MountUnlockProfile
{
    #region Fields

    private List<int> unlockedLandMounts;

    private List<int> unlockedGlidingMounts;

    private int equippedLandMount;

    private int equippedGlidingMount;

    private MountDictionary mountDictionary;

    private bool dictLoaded;

    #endregion Fields

    /// <summary>
    /// Id 0 is put in both unlock lists, and both equipped ids default to 0, so a fresh profile
    /// starts with mount 0 of each kind unlocked and equipped.
    /// </summary>
    public MountUnlockProfile()
    {
        unlockedLandMounts = new List<int>();
        unlockedLandMounts.Add(0);
        unlockedGlidingMounts = new List<int>();
        unlockedGlidingMounts.Add(0);
    }

    #region Methods

    public bool IsEquipped(int mountId, MountTypes mountType)
    {
        if(mountType == MountTypes.Standard)
        {
            return equippedLandMount == mountId;
        }

        return equippedGlidingMount == mountId;
    }

    public void EquipMount(int mountId, MountTypes mountType)
    {
        if(mountType == MountTypes.Standard)
        {
            equippedLandMount = mountId;
        }
        else
        {
            equippedGlidingMount = mountId;
        }
    }

    /// <summary>
    /// Ids are appended without a duplicate check, so unlocking the same id twice stores it twice.
    /// IsMountUnlocked still answers correctly because it only looks for any match.
    /// </summary>
    public void UnlockMount(int mountId, MountTypes mountType)
    {
        if(mountType == MountTypes.Standard)
        {
            unlockedLandMounts.Add(mountId);
        }
        else
        {
            unlockedGlidingMounts.Add(mountId);
        }
    }

    /// <summary>
    /// Searches the type's full mount list for the stored equipped id. If nothing matches, it logs
    /// an error and falls back to the first mount in that list.
    /// </summary>
    public MountInfo GetEquippedMount(MountTypes mountType)
    {
        CheckForDictionaryLoad();

        MountInfo[] mounts = GetAvailableMounts(mountType);

        int equippedId = 0;

        if (mountType == MountTypes.Standard)
        {
            equippedId = equippedLandMount;
        }
        else
        {
            equippedId = equippedGlidingMount;
        }

        for (int i = 0; i < mounts.Length; i++)
        {
            if (mounts[i].Id == equippedId)
            {
                return mounts[i];
            }
        }

        Debug.LogError("No Equipped Mount Found");

        return mounts[0];
    }

    public bool IsMountUnlocked(int mountID, MountTypes mountType)
    {
        CheckForDictionaryLoad();

        List<int> unlocked = unlockedLandMounts;

        // Only Glider switches to the gliding list; Standard and any other type are checked
        // against the land list.
        if(mountType == MountTypes.Glider)
        {
            unlocked = unlockedGlidingMounts;
        }

        for (int i = 0; i < unlocked.Count; i++)
        {
            if (unlocked[i] == mountID)
            {
                return true;
            }
        }

        return false;
    }

    public MountInfo[] GetAvailableMounts(MountTypes mountType)
    {
        CheckForDictionaryLoad();

        if (mountType == MountTypes.Standard)
        {
            return mountDictionary.GetLandMounts();
        }

        return mountDictionary.GetGlidingMounts();
    }

    /// <summary>
    /// The dictLoaded flag makes the asset load run once per profile instance, whatever the loader
    /// returned.
    /// </summary>
    private void CheckForDictionaryLoad()
    {
        if (!dictLoaded)
        {
            mountDictionary = AssetLoader.LoadMountDictionary();

            dictLoaded = true;
        }
    }

    #endregion Methods

    #region Saving

    public SaveChunk GetSavableChunk()
    {
        SaveChunk saveChunk = new SaveChunk();

        saveChunk.UpdateData("unlockedLandMounts", unlockedLandMounts.ToArray());
        saveChunk.UpdateData("unlockedGlidingMounts", unlockedGlidingMounts.ToArray());

        saveChunk.UpdateData("equippedLandMount", equippedLandMount);
        saveChunk.UpdateData("equippedGlidingMount", equippedGlidingMount);

        return saveChunk;
    }

    /// <summary>
    /// Each list is replaced only when GetData reports its key was found, so a chunk without that
    /// key leaves the current list, for example the default one holding id 0, in place.
    /// </summary>
    public void LoadFromChunk(SaveChunk saveChunk)
    {
        int[] unlockedLand = null;

        if (saveChunk.GetData("unlockedLandMounts", ref unlockedLand))
        {
            unlockedLandMounts = new List<int>(unlockedLand);
        }

        int[] unlockedGliding = null;

        if (saveChunk.GetData("unlockedGlidingMounts", ref unlockedGliding))
        {
            unlockedGlidingMounts = new List<int>(unlockedGliding);
        }

        saveChunk.GetData("equippedLandMount", ref equippedLandMount);

        saveChunk.GetData("equippedGlidingMount", ref equippedGlidingMount);
    }
    #endregion Saving
}
