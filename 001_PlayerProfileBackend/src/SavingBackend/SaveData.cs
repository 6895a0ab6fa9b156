/*
 * Serializable record of one labelled value held as raw bytes.
 */
using UnityEngine;

namespace SavingBackend
{
    [System.Serializable]
    public class SaveData
    {
        public string label;
        public int dataType;
        public byte[] data;
    }
}
