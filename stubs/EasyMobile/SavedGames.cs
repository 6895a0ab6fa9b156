// Stand-in for the EasyMobile plugin (game services' saved games): each saved game is a set of files in <persistentDataPath>/SavedGames.
// Files: <name>.bin (data), <name>.meta (line 1 description, line 2 played time in ticks), <name>.png (cover image).
// A conflicting copy is <name>.conflict.bin (+ optional <name>.conflict.meta); the next open resolves it: the manual
// resolver gets the base copy (<name>.bin) and the remote copy (the conflict files), the automatic open keeps the base.
// Test-facing: GameServices.SavedGames.PlaceConflict(name, data) writes <name>.conflict.bin;
// GameServices.SavedGames.FolderPath is the folder. Callbacks arrive on a later frame, error null on success.
using System;
using System.IO;
using UnityEngine;
using EasyMobile.Internal;

namespace EasyMobile
{
    public enum SavedGameConflictResolutionStrategy
    {
        UseBase,
        UseRemote
    }

    public delegate SavedGameConflictResolutionStrategy SavedGameConflictResolver(SavedGame baseGame, byte[] baseData, SavedGame remoteGame, byte[] remoteData);

    public class SavedGame
    {
        internal SavedGame(string name, string description, TimeSpan totalTimePlayed)
        {
            Name = name;
            Description = description;
            TotalTimePlayed = totalTimePlayed;
        }

        public string Name { get; private set; }
        public string Description { get; internal set; }
        public TimeSpan TotalTimePlayed { get; internal set; }
        public bool IsOpen { get; internal set; }
    }

    public class SavedGameInfoUpdate
    {
        internal string description;
        internal TimeSpan? playedTime;
        internal byte[] pngCoverImage;

        public class Builder
        {
            private readonly SavedGameInfoUpdate update = new SavedGameInfoUpdate();

            public Builder WithUpdatedDescription(string description)
            {
                update.description = description;
                return this;
            }

            public Builder WithUpdatedPlayedTime(TimeSpan playedTime)
            {
                update.playedTime = playedTime;
                return this;
            }

            public Builder WithUpdatedPngCoverImage(byte[] pngCoverImage)
            {
                update.pngCoverImage = pngCoverImage;
                return this;
            }

            public SavedGameInfoUpdate Build()
            {
                return new SavedGameInfoUpdate { description = update.description, playedTime = update.playedTime, pngCoverImage = update.pngCoverImage };
            }
        }
    }

    public static partial class GameServices
    {
        public static class SavedGames
        {
            private const string NotSignedIn = "User is not signed in to game services.";
            private const string NotOpen = "The saved game is not open.";
            private const string ConflictSuffix = ".conflict";

            public static string FolderPath
            {
                get { return Path.Combine(Application.persistentDataPath, "SavedGames"); }
            }

            public static void PlaceConflict(string name, byte[] data)
            {
                Directory.CreateDirectory(FolderPath);
                File.WriteAllBytes(FilePath(name + ConflictSuffix, ".bin"), data ?? new byte[0]);
            }

            public static void OpenWithAutomaticConflictResolution(string name, Action<SavedGame, string> callback)
            {
                Open(name, false, null, callback);
            }

            public static void OpenWithManualConflictResolution(string name, bool prefetchDataOnConflict, SavedGameConflictResolver resolverFunction, Action<SavedGame, string> completedCallback)
            {
                Open(name, prefetchDataOnConflict, resolverFunction, completedCallback);
            }

            public static void ReadSavedGameData(SavedGame savedGame, Action<SavedGame, byte[], string> callback)
            {
                RuntimeHelper.RunOnNextFrame(() =>
                {
                    if (!IsInitialized())
                    {
                        callback(savedGame, null, NotSignedIn);
                    }
                    else if (savedGame == null || !savedGame.IsOpen)
                    {
                        callback(savedGame, null, NotOpen);
                    }
                    else
                    {
                        callback(savedGame, ReadData(savedGame.Name), null);
                    }
                });
            }

            /// <summary>Writes data and metadata, then closes the saved game, as a commit does.</summary>
            public static void WriteSavedGameData(SavedGame savedGame, byte[] data, SavedGameInfoUpdate infoUpdate, Action<SavedGame, string> callback)
            {
                RuntimeHelper.RunOnNextFrame(() =>
                {
                    if (!IsInitialized())
                    {
                        callback(savedGame, NotSignedIn);
                        return;
                    }
                    if (savedGame == null || !savedGame.IsOpen)
                    {
                        callback(savedGame, NotOpen);
                        return;
                    }
                    if (infoUpdate != null)
                    {
                        if (infoUpdate.description != null)
                        {
                            savedGame.Description = infoUpdate.description;
                        }
                        if (infoUpdate.playedTime.HasValue)
                        {
                            savedGame.TotalTimePlayed = infoUpdate.playedTime.Value;
                        }
                        if (infoUpdate.pngCoverImage != null)
                        {
                            File.WriteAllBytes(FilePath(savedGame.Name, ".png"), infoUpdate.pngCoverImage);
                        }
                    }
                    WriteFiles(savedGame.Name, data ?? new byte[0], savedGame.Description, savedGame.TotalTimePlayed);
                    savedGame.IsOpen = false;
                    Debug.Log("EasyMobile: saved game " + savedGame.Name + " written (" + (data == null ? 0 : data.Length) + " bytes)");
                    callback(savedGame, null);
                });
            }

            public static void DeleteSavedGame(SavedGame savedGame)
            {
                if (savedGame == null || !IsInitialized())
                {
                    Debug.LogWarning("EasyMobile: cannot delete saved game: " + (savedGame == null ? "no saved game" : NotSignedIn));
                    return;
                }
                foreach (string name in new[] { savedGame.Name, savedGame.Name + ConflictSuffix })
                {
                    foreach (string extension in new[] { ".bin", ".meta", ".png" })
                    {
                        File.Delete(FilePath(name, extension));
                    }
                }
                savedGame.IsOpen = false;
                Debug.Log("EasyMobile: saved game " + savedGame.Name + " deleted");
            }

            private static void Open(string name, bool prefetchData, SavedGameConflictResolver resolver, Action<SavedGame, string> callback)
            {
                RuntimeHelper.RunOnNextFrame(() =>
                {
                    if (!IsInitialized())
                    {
                        callback(null, NotSignedIn);
                        return;
                    }
                    Directory.CreateDirectory(FolderPath);
                    if (!File.Exists(FilePath(name, ".bin")))
                    {
                        WriteFiles(name, new byte[0], string.Empty, TimeSpan.Zero);
                    }
                    if (File.Exists(FilePath(name + ConflictSuffix, ".bin")))
                    {
                        ResolveConflict(name, prefetchData, resolver);
                    }
                    SavedGame savedGame = LoadInfo(name, name);
                    savedGame.IsOpen = true;
                    callback(savedGame, null);
                });
            }

            private static void ResolveConflict(string name, bool prefetchData, SavedGameConflictResolver resolver)
            {
                string remoteName = name + ConflictSuffix;
                SavedGameConflictResolutionStrategy strategy = SavedGameConflictResolutionStrategy.UseBase;
                if (resolver != null)
                {
                    strategy = resolver(LoadInfo(name, name), prefetchData ? ReadData(name) : null,
                        LoadInfo(remoteName, name), prefetchData ? ReadData(remoteName) : null);
                }
                Debug.Log("EasyMobile: saved game conflict on " + name + " resolved with " + strategy);
                if (strategy == SavedGameConflictResolutionStrategy.UseRemote)
                {
                    SavedGame remote = LoadInfo(remoteName, name);
                    WriteFiles(name, ReadData(remoteName), remote.Description, remote.TotalTimePlayed);
                }
                File.Delete(FilePath(remoteName, ".bin"));
                File.Delete(FilePath(remoteName, ".meta"));
            }

            private static SavedGame LoadInfo(string fileName, string savedGameName)
            {
                string description = string.Empty;
                TimeSpan playedTime = TimeSpan.Zero;
                string metaPath = FilePath(fileName, ".meta");
                if (File.Exists(metaPath))
                {
                    string[] lines = File.ReadAllLines(metaPath);
                    long ticks;
                    if (lines.Length > 0)
                    {
                        description = lines[0];
                    }
                    if (lines.Length > 1 && long.TryParse(lines[1], out ticks))
                    {
                        playedTime = TimeSpan.FromTicks(ticks);
                    }
                }
                return new SavedGame(savedGameName, description, playedTime);
            }

            private static byte[] ReadData(string fileName)
            {
                string path = FilePath(fileName, ".bin");
                return File.Exists(path) ? File.ReadAllBytes(path) : new byte[0];
            }

            private static void WriteFiles(string name, byte[] data, string description, TimeSpan playedTime)
            {
                Directory.CreateDirectory(FolderPath);
                File.WriteAllBytes(FilePath(name, ".bin"), data);
                File.WriteAllLines(FilePath(name, ".meta"), new[] { description ?? string.Empty, playedTime.Ticks.ToString() });
            }

            private static string FilePath(string name, string extension)
            {
                return Path.Combine(FolderPath, name + extension);
            }
        }
    }
}
