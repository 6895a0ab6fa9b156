using UnityEngine;

/// <summary> Class for converting to and from binary </summary>
public static class BinaryUtility 
{
    #region STATIC_METHODS

	/// <summary> Returns whether the layer at the given index is on or not </summary>
	public static bool IsLayerOn(byte layerMask, int index)
    {
        return IsLayerOn((int)layerMask, index);
    }

	/// <summary> Returns whether the layer at the given index is on or not </summary>
	public static bool IsLayerOn(int layerMask, int index)
    {
        // True when the bit at this index is set. For example, mask 5 (binary 101) gives true for
        // index 2 and false for index 1. C# uses only the low five bits of the shift count, so
        // index 32 behaves like index 0.
        return (layerMask == (layerMask | (1 << index)));
    }

    #endregion
}
