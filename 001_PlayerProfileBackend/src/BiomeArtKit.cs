/*
 * Stores one biome's look as an editor-created asset: a skybox material and six face textures,
 * ambient and fog colors, the obstacle prefab to spawn, a pool of prefabs for each object category
 * and a mesh and material pair for each spline category. Both pools are lists indexed by the
 * category enum cast to int. SetLengthOfPrefabsList and SetLengthOfSplinesList must size them to
 * the enum counts before the slot editing methods or the lookups are used. The other getters
 * return the serialized values unchanged.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(menuName = "Level Data Objects/Biome Art Kit")]
public class BiomeArtKit : ScriptableObject
{
    [SerializeField]
    private Material skybox;

    [SerializeField]
    private Texture SkyboxFront;

    [SerializeField]
    private Texture SkyboxBack;

    [SerializeField]
    private Texture SkyboxLeft;

    [SerializeField]
    private Texture SkyboxRight;

    [SerializeField]
    private Texture SkyboxUp;

    [SerializeField]
    private Texture SkyboxDown;

    [SerializeField]
    private Color ambientSkyColor;

    [SerializeField]
    private Color ambientEquatorColor;

    [SerializeField]
    private Color ambientGroundColor;

    [SerializeField]
    private Color fogColor;

    [SerializeField]
    private Obstacle obstacleToSpawn;

    /// <summary>
    /// Entry i holds the prefabs for the BiomeObjectTypes value whose int is i, including any null
    /// slots added by AddObjectSlot.
    /// </summary>
    [SerializeField]
    private List<ListContainer> artKitPrefabs;

    [SerializeField]
    private List<SplineSwap> splineSwaps;

    /// <summary>
    /// Returns false and leaves storage untouched when the category has no entry, a null entry or
    /// an empty list. Otherwise storage receives a new array built from the list, so later slot
    /// edits do not change it, and null slots are copied along with filled ones.
    /// </summary>
    public bool GetObjects(BiomeObjectTypes biomeObject, ref GameObject[] storage)
    {
        int index = (int)biomeObject;

        if (artKitPrefabs.Count > index && artKitPrefabs[index] != null && artKitPrefabs[index].list.Count > 0)
        {
            storage = artKitPrefabs[index].list.ToArray();
            return true;
        }

        return false;
    }

    /// <summary>
    /// Indexes splineSwaps directly with no range check, so the list must already cover every
    /// BiomeSplineTypes value.
    /// </summary>
    public SplineSwap GetSplineSwapData(BiomeSplineTypes splineType)
    {
        return splineSwaps[(int)splineType];
    }

    /// <summary>
    /// Appends a null slot to the category, creating its container first if the entry is null;
    /// SetObjectInSlot fills it afterwards.
    /// </summary>
    public void AddObjectSlot(BiomeObjectTypes biomeObject)
    {
        int index = (int)biomeObject;

        if (artKitPrefabs.Count > index)
        {
            if (artKitPrefabs[index] == null)
            {
                artKitPrefabs[index] = new ListContainer();
                artKitPrefabs[index].list = new List<GameObject>();
            }
            artKitPrefabs[index].list.Add(null);
        }
        else
        {
            Debug.LogError("Biome Object Types not initiliazed correctly");
        }
    }

    public void RemoveObjectSlot(BiomeObjectTypes biomeObject)
    {
        int index = (int)biomeObject;

        if (artKitPrefabs.Count > index)
        {
            // A null entry is first replaced by a container holding one null slot, so the count
            // check below sees 1 and removes nothing.
            if (artKitPrefabs[index] == null)
            {
                artKitPrefabs[index] = new ListContainer();
                artKitPrefabs[index].list = new List<GameObject>();
                artKitPrefabs[index].list.Add(null);
            }

            // Removes only the last slot and keeps at least one: 3 slots drop to 2, but 1 slot
            // stays at 1.
            if (artKitPrefabs[index].list.Count > 1)
                artKitPrefabs[index].list.RemoveAt(artKitPrefabs[index].list.Count - 1);
        }
        else
        {
            Debug.LogError("Biome Object Types not initiliazed correctly");
        }
    }

    public void SetObjectInSlot(BiomeObjectTypes biomeObject, int slotIndex, GameObject newObject)
    {
        int index = (int)biomeObject;

        if (artKitPrefabs.Count > index && artKitPrefabs[index] != null)
        {
            // The slot must already exist; AddObjectSlot is what grows the list.
            if (slotIndex < artKitPrefabs[index].list.Count)
                artKitPrefabs[index].list[slotIndex] = newObject;
            else
                Debug.LogError("No slot at index " + slotIndex);
        }
        else
        {
            Debug.LogError("Biome Object Types not initiliazed correctly");
        }
    }

    /// <summary>
    /// Grows by appending empty SplineSwap entries or shrinks by removing from the end, so entries
    /// at lower indices keep their positions and data; equal counts leave the list as is.
    /// </summary>
    public void SetLengthOfSplinesList(int numberOfSplineTypes)
    {
        if (splineSwaps == null)
        {
            splineSwaps = new List<SplineSwap>();
        }

        if (splineSwaps.Count < numberOfSplineTypes)
        {
            while (splineSwaps.Count != numberOfSplineTypes)
            {
                splineSwaps.Add(new SplineSwap());
            }
        }
        else if (splineSwaps.Count > numberOfSplineTypes)
        {
            while (splineSwaps.Count != numberOfSplineTypes)
            {
                splineSwaps.RemoveAt(splineSwaps.Count - 1);
            }
        }
    }

    public void SetLengthOfPrefabsList(int numberOfObjectTypes)
    {
        if (artKitPrefabs == null)
        {
            artKitPrefabs = new List<ListContainer>();
        }

        if (artKitPrefabs.Count < numberOfObjectTypes)
        {
            // Each new container gets its own empty list, so later AddObjectSlot calls can append
            // to it directly.
            while (artKitPrefabs.Count != numberOfObjectTypes)
            {
                artKitPrefabs.Add(new ListContainer());
                artKitPrefabs[artKitPrefabs.Count - 1].list = new List<GameObject>();
            }
        }
        else if (artKitPrefabs.Count > numberOfObjectTypes)
        {
            while (artKitPrefabs.Count != numberOfObjectTypes)
            {
                artKitPrefabs.RemoveAt(artKitPrefabs.Count - 1);
            }
        }
    }

    /// <summary>
    /// 0 to 5 select front, back, left, right, up and down; any other value logs an error and falls
    /// back to the up texture.
    /// </summary>
    public Texture GetSkybox(int textureRef)
    {
        switch (textureRef)
        {
            case 0://Front
                return SkyboxFront;

            case 1://Back
                return SkyboxBack;

            case 2://Left
                return SkyboxLeft;

            case 3://Right
                return SkyboxRight;

            case 4://Up
                return SkyboxUp;

            case 5://Down
                return SkyboxDown;

            default:
                Debug.LogError("Unable to return proper skybox value");
                return SkyboxUp;
        }
    }

    public Color GetAmbientSkyColor()
    {
        return ambientSkyColor;
    }

    public Color GetAmbientEquatorColor()
    {
        return ambientEquatorColor;
    }

    public Color GetAmbientGroundColor()
    {
        return ambientGroundColor;
    }

    public Color GetFogColor()
    {
        return fogColor;
    }

    public Obstacle GetObstaclePrefab()
    {
        return obstacleToSpawn;
    }

    /// <summary>
    /// Unity does not serialize a list of lists directly, so each inner list is wrapped in this
    /// serializable class.
    /// </summary>
    [System.Serializable]
    private class ListContainer
    {
        public List<GameObject> list;
    }

    [System.Serializable]
    public class SplineSwap
    {
        public Mesh mesh;
        public Material material;
    }
}
