/*
 * Chunk templates of one biome, grouped by role; LevelChunkSpawner fills one per biome and picks
 * from them at random.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "Level Data Objects/Level Chunk Set")]
public class LevelChunkSet : ScriptableObject
{
    public LevelChunk[] startingChunks;
    public LevelChunk[] marketChunks;
    public LevelChunk[] levelChunks;
    public LevelChunk[] smallChunks;
    public LevelChunkSplit[] splitChunks;
    public LevelChunk[] endingChunks;
}
