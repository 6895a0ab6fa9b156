/*
 * Loads and saves the player profile to a local file and to cloud saved games through EasyMobile
 * GameServices, keeping the newest copy. A load reads the file first. When cloud services apply,
 * it then opens the cloud save, resolves any conflict by last save date, reads it, and keeps
 * whichever profile has the later date before passing it to the stored callback. Saving writes the
 * file at once and runs one cloud write at a time, guarded by static flags. A save requested while
 * bytes are being written is queued and rerun when the write completes. All state is static and
 * shared by every caller.
 */
using System;
using UnityEngine;
using EasyMobile;

namespace PlayerProfileBackend
{
    public static class SavingHandler
    {
        /// <summary>
        /// When true, SavePlayerProfile writes neither the file nor the cloud save; only
        /// RestrictSaving and LiftSavingRestriction change it.
        /// </summary>
        private static bool savingRestricted = false;
        /// <summary>
        /// Set when a cloud write starts and cleared only in CloudSavePerformed, so at most one
        /// cloud save runs at a time; while it is set, SavePlayerProfile still writes the file but
        /// opens no new cloud save.
        /// </summary>
        private static bool isCloudSaving = false;
        /// <summary>
        /// True only from the WriteSavedGameData call until CloudSavePerformed; SavePlayerProfile
        /// queues a save only while this is set.
        /// </summary>
        private static bool isSaveBeingWrittenToDisk = false;
        /// <summary>
        /// Consumed by CloudSavePerformed, which reruns SavePlayerProfile once, however many saves
        /// were requested meanwhile.
        /// </summary>
        private static bool isSaveQueued = false;
        /// <summary>
        /// Real-time seconds at the last cloud write; it starts at 0, so a first write at 300 s
        /// adds all 300 s to the played time.
        /// </summary>
        private static float timeOfLastSave;

        /// <summary>
        /// Set by ResolveSavedGameConflict when neither conflicting copy parses;
        /// CloudSaveOpenedForRead then deletes the cloud save, clears this and opens it again.
        /// </summary>
        private static bool cloudSavesCorrupted;

        /// <summary>
        /// Newest profile seen so far across file and cloud loads; it persists between loads until
        /// DeleteSave clears it.
        /// </summary>
        private static PlayerProfile lastLoadedProfile;

        private const string cloudSaveName = "Farm_Punks_Save";

        /// <summary>
        /// Stamped into every saved chunk under "saveVersion"; LoadFromChunk ignores any chunk
        /// holding another value, so changing this makes older saves unreadable.
        /// </summary>
        public const string SAVESYSTEM_VERSIONNUMBER = "00005";

        #region Loading
        /// <summary>
        /// Only one callback is kept; a second LoadPlayerProfile call before the first finishes
        /// replaces it, and both loads then report to the newer one.
        /// </summary>
        private static OnLoadedAction loadCallback = null;
        public delegate void OnLoadedAction(PlayerProfile playerProfile);

        public static void LoadPlayerProfile(OnLoadedAction _loadCallback)
        {
            loadCallback = _loadCallback;
            PreLoadFromFile();
        }

        /// <summary>
        /// Loads the file synchronously into lastLoadedProfile, then either continues with the
        /// cloud, whose callbacks end in CallLoadCallback, or reports at once. The cloud is tried
        /// when GameServices is initialized, and also on any platform that is neither Android nor
        /// the editor, even without initialization.
        /// </summary>
        private static void PreLoadFromFile()
        {
            SaveChunk chunk = SavingBackend.FileHandler.LoadChunkFromFile();
            LoadFromChunk(chunk);

            if (GameServices.IsInitialized() || (Application.platform != RuntimePlatform.Android && !Application.isEditor))
            {
                LoadFromCloud();
            }
            else
            {
                CallLoadCallback();
            }
        }

        private static void LoadFromCloud()
        {
            // Manual resolution routes any conflict through ResolveSavedGameConflict; the opened
            // save arrives in CloudSaveOpenedForRead.
            GameServices.SavedGames.OpenWithManualConflictResolution(cloudSaveName, true, ResolveSavedGameConflict, CloudSaveOpenedForRead);
        }

        /// <summary>
        /// A copy whose bytes give no chunk loses to the other, and when both parse, the later
        /// last-save date wins. Example: a base dated a day before the remote gives UseRemote. If
        /// both fail to parse, the corruption flag is set; if either date fails to parse, the base
        /// is kept.
        /// </summary>
        private static SavedGameConflictResolutionStrategy ResolveSavedGameConflict(SavedGame baseGame, byte[] baseData, SavedGame remoteGame, byte[] remoteData)
        {
            PlayerProfile baseProfile = new PlayerProfile();
            SaveChunk baseSave = SavingBackend.FileHandler.GetChunkFromBytes(baseData);

            PlayerProfile remoteProfile = new PlayerProfile();
            SaveChunk remoteSave = SavingBackend.FileHandler.GetChunkFromBytes(remoteData);

            if (baseSave == null && remoteSave == null)
            {
                Debug.Log("BOTH SAVES NULL, DATA CORRUPT");
                cloudSavesCorrupted = true;
                return SavedGameConflictResolutionStrategy.UseRemote;
            }

            if(baseSave == null)
            {
                Debug.Log("Save Conflict Resolved due to null Base data");
                return SavedGameConflictResolutionStrategy.UseRemote;
            }

            if(remoteSave == null)
            {
                Debug.Log("Save Conflict Resolved due to null Remote data");
                return SavedGameConflictResolutionStrategy.UseBase;
            }

            baseProfile.LoadFromChunk(baseSave);
            remoteProfile.LoadFromChunk(remoteSave);

            DateTime baseTime;
            DateTime remoteTime;

            if (DateTime.TryParse(baseProfile.GetLastSaveDate(), out baseTime) && DateTime.TryParse(remoteProfile.GetLastSaveDate(), out remoteTime))
            {
                // Compare < 0 means the remote is newer, so that branch keeps the remote; equal
                // dates keep the base.
                if (DateTime.Compare(baseTime, remoteTime) < 0)
                {
                    Debug.Log("Save Conflict Resolved using Remote saved at " + remoteProfile.GetLastSaveDate() + " over the base saved at " + baseProfile.GetLastSaveDate());
                    return SavedGameConflictResolutionStrategy.UseRemote;
                }
                else
                {
                    Debug.Log("Save Conflict Resolved using Base saved at " + baseProfile.GetLastSaveDate() + " over the remote saved at " + remoteProfile.GetLastSaveDate());
                    return SavedGameConflictResolutionStrategy.UseBase;
                }
            }
            else
            {
                Debug.LogWarning("Invalid Save Dates, Defualt Conflict resolution to Base");
                return SavedGameConflictResolutionStrategy.UseBase;
            }
        }

        /// <summary>
        /// With no saved game, the file profile is reported. After a conflict where both copies
        /// were corrupt, the save is deleted and reopened, which loops back here. Otherwise its
        /// bytes go to CloudSavedGameRead. An error message is only logged and never stops the
        /// flow.
        /// </summary>
        private static void CloudSaveOpenedForRead(SavedGame savedGame, string errorMessage)
        {
            if (!string.IsNullOrEmpty(errorMessage))
            {
                Debug.LogWarning("CLOUD SAVE WARNING: " + errorMessage);
            }

            if (savedGame == null)
            {
                CallLoadCallback();
                return;
            }

            if (cloudSavesCorrupted)
            {
                GameServices.SavedGames.DeleteSavedGame(savedGame);
                cloudSavesCorrupted = false;
                LoadFromCloud();
            }
            else
            {
                GameServices.SavedGames.ReadSavedGameData(savedGame, CloudSavedGameRead);
            }
        }

        private static void CloudSavedGameRead(SavedGame savedGame, byte[] data, string errorMessage)
        {
            if (!string.IsNullOrEmpty(errorMessage))
            {
                Debug.LogWarning("CLOUD SAVE WARNING: " + errorMessage);
            }

            // A saved game that is no longer open restarts the whole open-and-read sequence.
            if (!savedGame.IsOpen)
            {
                GameServices.SavedGames.OpenWithManualConflictResolution(cloudSaveName, true, ResolveSavedGameConflict, CloudSaveOpenedForRead);
                return;
            }

            // Empty data within the first 6.7 seconds of game time reopens the save and tries
            // again; later, it goes on to be parsed.
            if(data == null || data.Length == 0)
            {
                if(Time.time < 6.7f)
                {
                    GameServices.SavedGames.OpenWithManualConflictResolution(cloudSaveName, true, ResolveSavedGameConflict, CloudSaveOpenedForRead);
                    return;
                }
            }

            SaveChunk chunk = SavingBackend.FileHandler.GetChunkFromBytes(data);

            // The cloud profile replaces the file profile only if its date is strictly later, or
            // if no file profile loaded.
            LoadFromChunk(chunk);
            CallLoadCallback();
        }

        /// <summary>
        /// A chunk that is null, lacks "saveVersion", holds another version or fails
        /// PlayerProfile.LoadFromChunk counts as no profile. With no earlier profile, the result is
        /// stored even if it is null. Otherwise it replaces the earlier one only when both dates
        /// parse and the new date is strictly later, so a tie or an unparsable date keeps the
        /// earlier profile.
        /// </summary>
        private static void LoadFromChunk(SaveChunk saveChunk)
        {
            PlayerProfile newProfile = new PlayerProfile();
            string version = string.Empty;

            if (saveChunk != null && saveChunk.GetData("saveVersion", ref version) && version == SAVESYSTEM_VERSIONNUMBER)
            {
                if (!newProfile.LoadFromChunk(saveChunk))
                {
                    newProfile = null;
                }
            }
            else
            {
                newProfile = null;
            }

            if (lastLoadedProfile != null)
            {
                DateTime newTime;
                DateTime lastTime;

                if (newProfile != null && DateTime.TryParse(newProfile.GetLastSaveDate(), out newTime) && DateTime.TryParse(lastLoadedProfile.GetLastSaveDate(), out lastTime))
                {
                    if (DateTime.Compare(newTime, lastTime) > 0)
                    {
                        lastLoadedProfile = newProfile;
                    }
                }
            }
            else
            {
                lastLoadedProfile = newProfile;
            }
        }

        /// <summary>
        /// A blank profile stands in when nothing loaded, so the callback never receives null.
        /// </summary>
        private static void CallLoadCallback()
        {
            if(lastLoadedProfile == null)
            {
                lastLoadedProfile = new PlayerProfile();
            }

            if (loadCallback != null)
            {
                loadCallback(lastLoadedProfile);
            }
            else
            {
                Debug.LogWarning("NO LOAD CALLBACK!");
            }
        }
        #endregion Loading

        #region Saving

        #region DeleteSave
        /// <summary>
        /// Deletes the local file at once and, when GameServices is initialized, starts an
        /// asynchronous cloud delete that finishes in CloudSaveOpenedForDelete.
        /// </summary>
        public static void DeleteSave()
        {
            lastLoadedProfile = null;

            if(GameServices.IsInitialized())
            {
                GameServices.SavedGames.OpenWithAutomaticConflictResolution(cloudSaveName, CloudSaveOpenedForDelete);
            }
            DeleteFileSaveOnly();
        }

        private static void CloudSaveOpenedForDelete(SavedGame savedGame, string errorMessage)
        {
            if (!string.IsNullOrEmpty(errorMessage))
            {
                Debug.LogWarning("CLOUD SAVE WARNING: " + errorMessage);
            }

            // A failed open gives no saved game, so there is nothing to delete.
            if (savedGame == null)
            {
                return;
            }

            // A closed saved game is opened again, repeating until it comes back open.
            if (!savedGame.IsOpen)
            {
                GameServices.SavedGames.OpenWithAutomaticConflictResolution(cloudSaveName, CloudSaveOpenedForDelete);
                return;
            }

            GameServices.SavedGames.DeleteSavedGame(savedGame);
        }

        private static void DeleteFileSaveOnly()
        {
            SavingBackend.FileHandler.DeleteSaveFile();
        }
        #endregion DeleteSave

        public static void RestrictSaving()
        {
            savingRestricted = true;
        }

        public static void LiftSavingRestriction()
        {
            savingRestricted = false;
        }

        /// <summary>
        /// The cloud path reads the profile again once the save opens, so a call made during
        /// opening needs no queueing; only a call made during the byte write is queued. The queue
        /// check runs even while saving is restricted.
        /// </summary>
        public static void SavePlayerProfile()
        {
            if (!savingRestricted)
            {
                SaveChunk saveChunk = PlayerProfileHandler.GetPlayerProfile().GetSavableChunk();
                if (saveChunk != null)
                {
                    saveChunk.UpdateData("saveVersion", SAVESYSTEM_VERSIONNUMBER);
                    SavingBackend.FileHandler.SaveChunkToFile(saveChunk);
                }

                if (!isCloudSaving && GameServices.IsInitialized())
                {
                    isCloudSaving = true;
                    GameServices.SavedGames.OpenWithAutomaticConflictResolution(cloudSaveName, CloudSaveOpenedForWrite);
                }
            }

            if(isCloudSaving && isSaveBeingWrittenToDisk)
            {
                QueueSave();
            }
        }

        private static void QueueSave()
        {
            isSaveQueued = true;
        }

        /// <summary>
        /// Writes the profile current when the save opens. A null or closed save is reopened with
        /// isCloudSaving left set, so no second write starts. Played time grows by the real seconds
        /// since the previous write: with timeOfLastSave at 120 and now 180, 60 seconds are added.
        /// </summary>
        private static void CloudSaveOpenedForWrite(SavedGame savedGame, string errorMessage)
        {
            if (!string.IsNullOrEmpty(errorMessage))
            {
                Debug.LogWarning("CLOUD SAVE WARNING: " + errorMessage);
            }

            if (savedGame == null || !savedGame.IsOpen)
            {
                GameServices.SavedGames.OpenWithAutomaticConflictResolution(cloudSaveName, CloudSaveOpenedForWrite);
                return;
            }
            SaveChunk saveChunk = PlayerProfileHandler.GetPlayerProfile().GetSavableChunk();

            if (saveChunk != null)
            {
                float timeSinceLastSave = Time.realtimeSinceStartup - timeOfLastSave;
                timeOfLastSave = Time.realtimeSinceStartup;

                saveChunk.UpdateData("saveVersion", SAVESYSTEM_VERSIONNUMBER);

                SavedGameInfoUpdate metadataUpdate = new SavedGameInfoUpdate.Builder()
                 .WithUpdatedPngCoverImage(Resources.Load<Texture2D>("System/Save_Cover_Image").EncodeToPNG())
                 .WithUpdatedDescription("Farm Punks Save Data")
                 .WithUpdatedPlayedTime(savedGame.TotalTimePlayed.Add(TimeSpan.FromSeconds(timeSinceLastSave)))
                 .Build();

                isSaveBeingWrittenToDisk = true;
                GameServices.SavedGames.WriteSavedGameData(savedGame, SavingBackend.FileHandler.GetBytesFromSaveChunk(saveChunk), metadataUpdate, CloudSavePerformed);
            }
        }

        /// <summary>
        /// On either outcome the in-progress flags are cleared and a queued save runs.
        /// </summary>
        private static void CloudSavePerformed(SavedGame savedGame, string errorMessage)
        {
            isSaveBeingWrittenToDisk = false;
            isCloudSaving = false;

            if (!string.IsNullOrEmpty(errorMessage))
            {
                Debug.LogWarning("CLOUD SAVE WARNING: " + errorMessage);
            }
            else
            {
                Debug.Log("Game Saved using Game Services");
            }

            // The rerun reads the profile anew, so it writes everything changed while this write
            // was in flight.
            if(isSaveQueued)
            {
                isSaveQueued = false;
                SavePlayerProfile();
            }
        }
        #endregion Saving
    }
}
