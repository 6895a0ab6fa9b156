/*
 * Turns each biome's chunk prefabs into inactive template copies, spread over frames, and hands
 * out a random template by role. One instance is created on first use by any static call.
 * LoadBiomes starts a coroutine on it that fills one LevelChunkSet per biome and then calls the
 * supplied callback. The Get*Chunk methods read those sets and, when a biome is not loaded yet,
 * log an error and return null.
 */
using UnityEngine;
using System.Collections.Generic;
public class LevelChunkSpawner : MonoBehaviour
{

    public delegate void ChunkSpawnedAction(LevelChunk chunk);

    /// <summary>
    /// Keyed by definition; a biome appears here only once all its categories are prepared.
    /// </summary>
    private Dictionary<BiomeDefinition, LevelChunkSet> loadedSets = new Dictionary<BiomeDefinition, LevelChunkSet>();

    public delegate void LoadFinishAction();
    LoadFinishAction biomesLoadedCallback;

    private static LevelChunkSpawner instance;

    /// <summary>
    /// Creates the spawner's own GameObject the first time any static method needs it.
    /// </summary>
    private static void InstanceCheck()
    {
        if(instance == null)
        {
            instance = new GameObject("Level Chunk Spawner (instance)").AddComponent<LevelChunkSpawner>();
        }
    }

    public static void LoadBiomes(BiomeDefinition[] biomeDefinitions, LoadFinishAction _biomesLoadedCallback)
    {
        InstanceCheck();

        // The callback is held on the instance, so a later LoadBiomes call replaces it for any
        // load still running.
        instance.biomesLoadedCallback = _biomesLoadedCallback;
        instance.StartCoroutine(instance.BiomesLoadRoutine(biomeDefinitions));
    }

    private System.Collections.IEnumerator BiomesLoadRoutine(BiomeDefinition[] biomes)
    {
        // With an empty array the loop never yields, so the callback fires inside StartCoroutine,
        // before LoadBiomes returns.
        int numberOfBiomes = biomes.Length;
        for(int biomeIndex = 0; biomeIndex < numberOfBiomes; biomeIndex++)
        {
            BiomeDefinition biome = biomes[biomeIndex];

            if(!loadedSets.ContainsKey(biome))
            {
                LevelChunkSet biomeSet = ScriptableObject.CreateInstance<LevelChunkSet>();
                PrepareChunksForSpawning<LevelChunk>(biome, biome.GetStartChunks(), ref biomeSet.startingChunks);
                // Each yield waits a frame, so a new biome's six categories are copied and
                // spline-built over six frames rather than one.
                yield return null;
                PrepareChunksForSpawning<LevelChunk>(biome, biome.GetMarketChunks(), ref biomeSet.marketChunks);
                yield return null;
                PrepareChunksForSpawning<LevelChunk>(biome, biome.GetBasicChunks(), ref biomeSet.levelChunks);
                yield return null;
                PrepareChunksForSpawning<LevelChunk>(biome, biome.GetSmallChunks(), ref biomeSet.smallChunks);
                yield return null;

                PrepareChunksForSpawning<LevelChunkSplit>(biome, biome.GetSplitChunks(), ref biomeSet.splitChunks);
                yield return null;
                PrepareChunksForSpawning<LevelChunk>(biome, biome.GetEndingChunks(), ref biomeSet.endingChunks);
                yield return null;
                // The set is stored only after every category is ready, so IsBiomeLoaded never
                // reports a half-prepared biome. A load running beside this one may have stored
                // the biome meanwhile; this set then takes its place.
                loadedSets[biome] = biomeSet;
            }
        }
        biomesLoadedCallback();
    }

    public static LevelChunk GetStartChunk(BiomeDefinition biome)
    {
        InstanceCheck();

        if(!instance.IsBiomeLoaded(biome))
        {
            Debug.LogError(biome.name + " not loaded");
            return null;
        }
        // Returns the stored, inactive template itself, so repeated calls for the same biome can
        // return the same object.
        return GetRandomChunkFromArray(instance.loadedSets[biome].startingChunks) as LevelChunk;
    }
    public static LevelChunk GetMarketChunk(BiomeDefinition biome)
    {
        InstanceCheck();
        if(!instance.IsBiomeLoaded(biome))
        {
            Debug.LogError(biome.name + " not loaded");
            return null;
        }
        return GetRandomChunkFromArray(instance.loadedSets[biome].marketChunks) as LevelChunk;
    }
    public static LevelChunk GetBasicChunk(BiomeDefinition biome)
    {
        InstanceCheck();
        if(!instance.IsBiomeLoaded(biome))
        {
            Debug.LogError(biome.name + " not loaded");
            return null;
        }
        return GetRandomChunkFromArray(instance.loadedSets[biome].levelChunks) as LevelChunk;
    }
    public static LevelChunk GetConnectingChunk(BiomeDefinition biome)
    {
        InstanceCheck();
        if(!instance.IsBiomeLoaded(biome))
        {
            Debug.LogError(biome.name + " not loaded");
            return null;
        }
        return GetRandomChunkFromArray(instance.loadedSets[biome].smallChunks) as LevelChunk;
    }
    public static LevelChunkSplit GetSplitChunk(BiomeDefinition biome)
    {
        InstanceCheck();
        if(!instance.IsBiomeLoaded(biome))
        {
            Debug.LogError(biome.name + " not loaded");
            return null;
        }
        return GetRandomChunkFromArray(instance.loadedSets[biome].splitChunks) as LevelChunkSplit;
    }
    public static LevelChunk GetEndingChunk(BiomeDefinition biome)
    {
        InstanceCheck();
        if(!instance.IsBiomeLoaded(biome))
        {
            Debug.LogError(biome.name + " not loaded");
            return null;
        }
        return GetRandomChunkFromArray(instance.loadedSets[biome].endingChunks) as LevelChunk;
    }


    public bool IsBiomeLoaded(BiomeDefinition biome)
    {
        return loadedSets.ContainsKey(biome);
    }

    /// <summary>
    /// Random.Range with int bounds excludes the upper bound, so the index runs from 0 to Length -
    /// 1.
    /// </summary>
    private static LevelChunkBase GetRandomChunkFromArray(LevelChunkBase[] levelChunks)
    {
        return levelChunks[UnityEngine.Random.Range(0, levelChunks.Length)];
    }

    /// <summary>
    /// A null or empty prefab list returns at once and leaves storage as it was. Otherwise each
    /// prefab is copied at the origin with its own rotation, gets the biome art kit's spline data,
    /// has its splines built immediately, and is then deactivated and renamed with " (Template)".
    /// </summary>
    private void PrepareChunksForSpawning<T>(BiomeDefinition biome, LevelChunkBase[] prefabChunks, ref T[] storage) where T : LevelChunkBase
    {
        if(prefabChunks == null || prefabChunks.Length < 1)
        {
            return;
        }

        storage = new T[prefabChunks.Length];

        for(int i = 0; i < prefabChunks.Length; i++)
        {
            storage[i] = Instantiate(prefabChunks[i], Vector3.zero, prefabChunks[i].transform.rotation) as T;
            storage[i].ApplySplineDataToChunk(biome.GetArtKit());
            storage[i].InitializeSplines();
            storage[i].BuildSplines();
            storage[i].gameObject.SetActive(false);
            storage[i].gameObject.name = prefabChunks[i].name + " (Template)";
        }
    }
}
