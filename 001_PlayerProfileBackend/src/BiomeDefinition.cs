/*
 * Holds one biome's level generation settings as an editor-created asset: its music, the chunk set
 * used to build the path, its art kit, how often markets and connecting chunks appear, and the
 * chances of splits and mount spawns. The Get methods return the serialized values, or the chunk
 * set's arrays as they are, without copying.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "Level Data Objects/Biome Definition")]
public class BiomeDefinition : ScriptableObject
{
    public enum MusicType { MooMeadows, IcyIncline, TornadoTown };

    [SerializeField]
    private MusicType biomeMusicType;

    [SerializeField]
    private LevelChunkSet baseChunkSet;

    [SerializeField]
    private BiomeArtKit artKit;

    [SerializeField]
    private int marketSpawnFrequency = 2;

    [SerializeField]
    private int smallChunkSpawnFrequency = 2;

    /// <summary>
    /// The Range attributes only limit the inspector sliders; the getters return the stored values
    /// without clamping.
    /// </summary>
    [SerializeField]
    [Range(0.0f, 1.0f)]
    private float chanceForPathToSplit = 0.5f;

    [SerializeField]
    [Range(0.0f, 1.0f)]
    private float carMountSpawnChance = 1.0f;

    [SerializeField]
    [Range(0.0f, 1.0f)]
    private float gliderMountSpawnChance = 1.0f;

    public MusicType GetMusicType()
    {
        return biomeMusicType;
    }

    public int GetMarketSpawnFrequency()
    {
        return marketSpawnFrequency;
    }

    public int GetConnectingChunkSpawnFrequency()
    {
        return smallChunkSpawnFrequency;
    }

    public float GetCarMountSpawnChance()
    {
        return carMountSpawnChance;
    }

    public float GetGliderMountSpawnChance()
    {
        return gliderMountSpawnChance;
    }

    /// <summary>
    /// True only when the chunk set's small chunk array exists and has at least one element;
    /// HasSplitChunks applies the same test to the split chunks.
    /// </summary>
    public bool HasConnectingChunks()
    {
        return !(baseChunkSet.smallChunks == null || baseChunkSet.smallChunks.Length == 0);
    }

    public bool HasSplitChunks()
    {
        return !(baseChunkSet.splitChunks == null || baseChunkSet.splitChunks.Length == 0);
    }

    public float GetChanceToSplit()
    {
        return chanceForPathToSplit;
    }

    public BiomeArtKit GetArtKit()
    {
        return artKit;
    }

    public LevelChunkBase[] GetStartChunks()
    {
        return baseChunkSet.startingChunks;
    }

    public LevelChunkBase[] GetMarketChunks()
    {
        return baseChunkSet.marketChunks;
    }

    public LevelChunkBase[] GetBasicChunks()
    {
        return baseChunkSet.levelChunks;
    }

    public LevelChunkBase[] GetSmallChunks()
    {
        return baseChunkSet.smallChunks;
    }

    public LevelChunkBase[] GetSplitChunks()
    {
        return baseChunkSet.splitChunks;
    }

    /// <summary>
    /// Unlike the other chunk getters, this returns LevelChunk elements rather than LevelChunkBase.
    /// </summary>
    public LevelChunk[] GetEndingChunks()
    {
        return baseChunkSet.endingChunks;
    }
}
