/*
 * Tags a scene object with a BiomeObjectTypes category that other code can read or change at
 * runtime.
 */
using UnityEngine;

public class BiomeSwapObject : MonoBehaviour
{
    [SerializeField]
    private BiomeObjectTypes objectType;

    public BiomeObjectTypes GetObjectType()
    {
        return objectType;
    }

    public void SetObjectType(BiomeObjectTypes newType)
    {
        objectType = newType;
    }
}
