using UnityEngine;

/// <summary>
/// SaveChunk indexes one list per value, so values run 0..n-1 with no gaps. The order is part of
/// the save layout. Float and FloatArray hold doubles.
/// </summary>
public enum SaveDataType
{
    Int,
    Float,
    String,
    IntArray,
    FloatArray,
    StringArray,
    Mountain,
    FruitDefinition,
    FruitTreeDefinition
}
