/*
 * Stores labelled values of several types as raw bytes and reads them back, plus named nested
 * chunks. Each value type has its own list of entries indexed by its SaveDataType value, so one
 * label can hold separate values under different types. UpdateData overloads encode a value with
 * SaveDataConverter and then overwrite or create the entry. GetData overloads decode it into a ref
 * argument and return whether it was found. Mountain, fruit and tree definitions are stored by
 * asset name and looked up again through AssetLoader on read.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class SaveChunk
{
    // Data entries stored by index from enumerator order
    private List<SavingBackend.SaveData>[] saveDataEntries;
    /// <summary>
    /// Nested chunks keyed by label are held as object references rather than bytes, apart from the
    /// typed entries, so a label can also name a chunk.
    /// </summary>
    private Dictionary<string, SaveChunk> chunkEntries = new Dictionary<string, SaveChunk>();

    /// <summary>
    /// Creates one list per name in SaveDataType on first use. GetTargetEntry indexes these lists
    /// with (int)type, which needs the enum values to run from 0 to its count minus one.
    /// </summary>
    private void SaveDataInitCheck()
    {
        if (saveDataEntries == null)
        {
            int enumCount = System.Enum.GetNames(typeof(SaveDataType)).Length;
            saveDataEntries = new List<SavingBackend.SaveData>[enumCount];
            for (int i = 0; i < enumCount; i++)
            {
                saveDataEntries[i] = new List<SavingBackend.SaveData>();
            }
        }
    }

    /// <summary>
    /// Returns the first entry with this label in the type's list, found by linear search. With
    /// createIfNone it appends a new labelled entry with no data when none exists, so this path
    /// keeps each label once per type; without it, a missing label gives null.
    /// </summary>
    private SavingBackend.SaveData GetTargetEntry(string label, SaveDataType type, bool createIfNone)
    {
        SaveDataInitCheck();

        SavingBackend.SaveData target = null;
        int enumIndex = (int)type;

        // Find entry
        int count = saveDataEntries[enumIndex].Count;
        for (int i = 0; i < count; i++)
        {
            if (saveDataEntries[enumIndex][i].label == label)
            {
                target = saveDataEntries[enumIndex][i];
                break;
            }
        }

        // Create new if this entry does not already exit
        if (createIfNone && target == null)
        {
            target = new SavingBackend.SaveData();
            target.label = label;
            saveDataEntries[enumIndex].Add(target);
        }

        return target;
    }

    /// <summary>
    /// When AssetLoader gives null, the ref target is overwritten with null and false is returned.
    /// </summary>
    private bool LoadFromAddress(ref MountainDefinition storage, string address)
    {
        storage = AssetLoader.GetMountain(address);
        return storage != null;
    }

    private bool LoadFromAddress(ref FruitDefinition storage, string address)
    {
        storage = AssetLoader.GetFruitDefinition(address);
        return storage != null;
    }

    private bool LoadFromAddress(ref FruitTreeDefinition storage, string address)
    {
        storage = AssetLoader.GetTreeDefinition(address);
        return storage != null;
    }

    /// <summary>
    /// Saved as the asset's name; on read, LoadFromAddress hands that name back to AssetLoader.
    /// </summary>
    private string ConvertToAddressableAddress(MountainDefinition targetObject)
    {
        return targetObject.name;
    }

    private string ConvertToAddressableAddress(FruitDefinition targetObject)
    {
        return targetObject.name;
    }

    private string ConvertToAddressableAddress(FruitTreeDefinition targetObject)
    {
        return targetObject.name;
    }

    /// <summary>
    /// Overwrites an existing entry with the same label and type, or creates one; an int always
    /// succeeds and is stored as the four bytes from BitConverter.
    /// </summary>
    public bool UpdateData(string label, int data)
    {
        SavingBackend.SaveData targetEntry = GetTargetEntry(label, SaveDataType.Int, true);
        targetEntry.data = SaveDataConverter.IntToBytes(data);

        return true;
    }

    /// <summary>
    /// A double is filed under the Float type, and GetData(ref double) reads it from the same list.
    /// </summary>
    public bool UpdateData(string label, double data)
    {
        SavingBackend.SaveData targetEntry = GetTargetEntry(label, SaveDataType.Float, true);
        targetEntry.data = SaveDataConverter.DoubleToBytes(data);

        return true;
    }

    /// <summary>
    /// Null or empty strings are refused with false and leave any existing entry alone, so an
    /// earlier value under this label stays in place.
    /// </summary>
    public bool UpdateData(string label, string data)
    {
        if (string.IsNullOrEmpty(data))
            return false;

        SavingBackend.SaveData targetEntry = GetTargetEntry(label, SaveDataType.String, true);
        targetEntry.data = SaveDataConverter.StringToBytes(data);

        return true;
    }

    /// <summary>
    /// A null array is refused; an empty array is stored as zero bytes and reads back as an empty
    /// array.
    /// </summary>
    public bool UpdateData(string label, int[] data)
    {
        if (data == null)
        {
            Debug.LogWarning("Cannot save null array");
            return false;
        }

        SavingBackend.SaveData targetEntry = GetTargetEntry(label, SaveDataType.IntArray, true);
        targetEntry.data = SaveDataConverter.IntArrayToBytes(data);

        return true;
    }

    public bool UpdateData(string label, double[] data)
    {
        if (data == null)
        {
            Debug.LogWarning("Cannot save null array");
            return false;
        }

        SavingBackend.SaveData targetEntry = GetTargetEntry(label, SaveDataType.FloatArray, true);
        targetEntry.data = SaveDataConverter.DoubleArrayToBytes(data);

        return true;

    }

    /// <summary>
    /// The whole array is refused, and nothing is written, if any element is null; an empty array
    /// is accepted.
    /// </summary>
    public bool UpdateData(string label, string[] data)
    {
        if (data == null)
        {
            Debug.LogWarning("Cannot save null array");
            return false;
        }

        // Check for null strings
        for (int i = 0; i < data.Length; i++)
        {
            if (data[i] == null)
            {
                Debug.LogWarning("Cannot save null string at index " + i + " in " + label);
                return false;
            }
        }

        SavingBackend.SaveData targetEntry = GetTargetEntry(label, SaveDataType.StringArray, true);
        targetEntry.data = SaveDataConverter.StringArrayToBytes(data);

        return true;
    }

    /// <summary>
    /// A null definition is refused; otherwise only the asset name is saved, as UTF-8.
    /// </summary>
    public bool UpdateData(string label, MountainDefinition data)
    {
        if(data == null)
        {
            Debug.LogWarning("Cannot save null mountain");
            return false;
        }

        SavingBackend.SaveData targetEntry = GetTargetEntry(label, SaveDataType.Mountain, true);
        targetEntry.data = SaveDataConverter.StringToBytes(ConvertToAddressableAddress(data));

        return true;
    }

    public bool UpdateData(string label, FruitDefinition data)
    {
        if(data == null)
        {
            Debug.LogWarning("Cannot save null fruit definition");
            return false;
        }

        SavingBackend.SaveData targetEntry = GetTargetEntry(label, SaveDataType.FruitDefinition, true);
        targetEntry.data = SaveDataConverter.StringToBytes(ConvertToAddressableAddress(data));

        return true;
    }

    public bool UpdateData(string label, FruitTreeDefinition data)
    {
        if(data == null)
        {
            Debug.LogWarning("Cannot save null fruit tree definition");
            return false;
        }

        SavingBackend.SaveData targetEntry = GetTargetEntry(label, SaveDataType.FruitTreeDefinition, true);
        targetEntry.data = SaveDataConverter.StringToBytes(ConvertToAddressableAddress(data));

        return true;
    }

    /// <summary>
    /// Stores the chunk object itself, so later changes made through another reference show up
    /// here; an existing label is replaced.
    /// </summary>
    public bool UpdateData(string label, SaveChunk data)
    {
        if(data == null)
        {
            Debug.LogWarning("Cannot save null save chunk");
            return false;
        }

        if (chunkEntries.ContainsKey(label))
        {
            chunkEntries[label] = data;
        }
        else
        {
            chunkEntries.Add(label, data);
        }

        return true;
    }

    /// <summary>
    /// Leaves storage untouched and returns false when no entry of this label and type exists, so
    /// the caller's prior value acts as the default.
    /// </summary>
    public bool GetData(string label, ref int storage)
    {
        SavingBackend.SaveData targetEntry = GetTargetEntry(label, SaveDataType.Int, false);

        if (targetEntry != null)
        {
            int value = SaveDataConverter.IntFromBytes(targetEntry.data);
            storage = value;
            return true;
        }

        return false;
    }

    public bool GetData(string label, ref double storage)
    {
        SavingBackend.SaveData targetEntry = GetTargetEntry(label, SaveDataType.Float, false);

        if(targetEntry != null)
        {
            double value = SaveDataConverter.DoubleFromBytes(targetEntry.data);
            storage = value;
            return true;
        }

        return false;
    }

    public bool GetData(string label, ref string storage)
    {
        SavingBackend.SaveData targetEntry = GetTargetEntry(label, SaveDataType.String, false);

        if(targetEntry != null)
        {
            string value = SaveDataConverter.StringFromBytes(targetEntry.data);
            storage = value;
            return true;
        }

        return false;
    }

    public bool GetData(string label, ref int[] storage)
    {
        SavingBackend.SaveData targetEntry = GetTargetEntry(label, SaveDataType.IntArray, false);

        if(targetEntry != null)
        {
            int[] value = SaveDataConverter.IntArrayFromBytes(targetEntry.data);
            storage = value;
            return true;
        }

        return false;
    }

    public bool GetData(string label, ref double[] storage)
    {
        SavingBackend.SaveData targetEntry = GetTargetEntry(label, SaveDataType.FloatArray, false);

        if(targetEntry != null)
        {
            double[] value = SaveDataConverter.DoubleArrayFromBytes(targetEntry.data);
            storage = value;
            return true;
        }

        return false;
    }

    public bool GetData(string label, ref string[] storage)
    {
        SavingBackend.SaveData targetEntry = GetTargetEntry(label, SaveDataType.StringArray, false);
        if(targetEntry != null)
        {
            string[] value = SaveDataConverter.StringArrayFromBytes(targetEntry.data);
            storage = value;
            return true;
        }

        return false;
    }

    /// <summary>
    /// If an entry exists but AssetLoader no longer resolves its name, this returns false and sets
    /// storage to null, whereas a missing entry leaves storage as it was.
    /// </summary>
    public bool GetData(string label, ref MountainDefinition storage)
    {
        SavingBackend.SaveData targetEntry = GetTargetEntry(label, SaveDataType.Mountain, false);
        if(targetEntry != null)
        {
            string address = SaveDataConverter.StringFromBytes(targetEntry.data);
            return LoadFromAddress(ref storage, address);
        }

        return false;
    }

    public bool GetData(string label, ref FruitDefinition storage)
    {
        SavingBackend.SaveData targetEntry = GetTargetEntry(label, SaveDataType.FruitDefinition, false);
        if(targetEntry != null)
        {
            string address = SaveDataConverter.StringFromBytes(targetEntry.data);
            return LoadFromAddress(ref storage, address);
        }

        return false;
    }

    public bool GetData(string label, ref FruitTreeDefinition storage)
    {
        SavingBackend.SaveData targetEntry = GetTargetEntry(label, SaveDataType.FruitTreeDefinition, false);
        if(targetEntry != null)
        {
            string address = SaveDataConverter.StringFromBytes(targetEntry.data);
            return LoadFromAddress(ref storage, address);
        }

        return false;
    }

    /// <summary>
    /// Hands back the stored chunk object itself, not a copy.
    /// </summary>
    public bool GetData(string label, ref SaveChunk storage)
    {
        if (chunkEntries.ContainsKey(label))
        {
            storage = chunkEntries[label];
            return true;
        }

        return false;
    }
}
