/*
 * Serializes a SaveChunk with BinaryFormatter, either to one fixed save file under Unity's
 * persistent data path or to and from byte arrays. Loading returns null instead of throwing when
 * the file is missing, cannot be deserialized or does not hold a SaveChunk, so callers must handle
 * null.
 */
using System.Runtime.Serialization.Formatters.Binary;
using System.IO;
using System;

namespace SavingBackend
{
    /// <summary>
    /// Class to read and return a readable chunk from a file.
    /// </summary>
    
    public static class FileHandler
    {
        private const string fileName = "FP_Save.froot";

        public static string GetGameSaveFilePath()
        {
            return Path.Combine(UnityEngine.Application.persistentDataPath, fileName);
        }


        public static void SaveChunkToFile(SaveChunk saveChunk)
        {
            BinaryFormatter formatter = new BinaryFormatter();
            // File.Create replaces any existing save file.
            FileStream stream = File.Create(GetGameSaveFilePath());
            formatter.Serialize(stream, saveChunk);
            stream.Close();
        }
        public static SaveChunk LoadChunkFromFile()
        {
            SaveChunk chunk = null;
            // A missing file gives null without logging anything.
            if (File.Exists(GetGameSaveFilePath()))
            {
                FileStream fs = null;
                try
                {
                    BinaryFormatter formatter = new BinaryFormatter();
                    using (fs = File.Open(GetGameSaveFilePath(), FileMode.Open))
                    {
                        // The as cast yields null if the stream holds some other type.
                        chunk = formatter.Deserialize(fs) as SaveChunk;
                    }
                }
                catch
                {
                    // Any read or format failure is swallowed and reported as null.
                    chunk = null;
                    UnityEngine.Debug.Log("Load From Chunk Deserization exception caught");
                }
                finally
                {
                    if (fs != null)
                    {
                        fs.Dispose();
                    }
                }
            }
            return chunk;
        }

        public static SaveChunk GetChunkFromBytes(byte[] data)
        {
            SaveChunk chunk = null;
            try
            {
                BinaryFormatter formatter = new BinaryFormatter();
                using (MemoryStream ms = new MemoryStream(data))
                {
                    // Failures are logged as errors and give null.
                    chunk = formatter.Deserialize(ms) as SaveChunk;
                }
            }
            catch (Exception ex)
            {
                UnityEngine.Debug.LogError("Read Error: " + ex);
            }
            return chunk;
        }
        public static byte[] GetBytesFromSaveChunk(SaveChunk saveChunk)
        {
            MemoryStream memoryStream = new MemoryStream();
            BinaryFormatter binaryFormatter = new BinaryFormatter();
            binaryFormatter.Serialize(memoryStream, saveChunk);
            // ToArray copies the stream's contents into a new array sized to the written data.
            return memoryStream.ToArray();
        }
        
        public static void DeleteSaveFile()
        {
            if (File.Exists(GetGameSaveFilePath()))
            {
                // Deletes only when the file exists, so calling this with no save present does
                // nothing.
                File.Delete(GetGameSaveFilePath());
            }
        }
    }
}
