/*
 * One PathPiece is one row of the path: one or more chunks side by side, created ahead of the
 * player and destroyed once behind. CreateExtensionPiece picks one chunk type per row, trying
 * ending, market, connecting, split, then basic. It places a copy at every end of the previous row
 * or at one chosen chunk. Ends are counted across the row, with a LevelChunkSplit counting two,
 * and the generator uses them for nearest ends, safe positions and branching. Population calls
 * reach every chunk, except updates, which visit one chunk per call.
 */
using UnityEngine;

public class PathPiece : Object
{
    public enum ChunkPositionType
    {
        Solo, Left, Right
    }

    /// <summary>
    /// Only chunks whose exact type is LevelChunkSplit add a second end.
    /// </summary>
    private LevelChunkBase[] chunks;
    private BiomeDefinition m_Biome;

    private int populationUpdateIndex;

    private bool isMarketPiece = false;

    public static PathPiece CreateStartPiece(BiomeDefinition biome, Vector3 startPos)
    {
        PathPiece pieceToReturn = new PathPiece();
        pieceToReturn.chunks = new LevelChunkBase[1];
        pieceToReturn.m_Biome = biome;

        LevelChunkBase startChunk = Instantiate(LevelChunkSpawner.GetStartChunk(biome));
        startChunk.PositionStartAtPoint(startPos);
        startChunk.gameObject.SetActive(true);
        pieceToReturn.chunks[0] = startChunk;

        return pieceToReturn;
    }

    public static PathPiece CreateExtensionPiece(BiomeDefinition biome, PathPiece endOfCurrentPath, int numberOfPathPeice, bool endOfBiome)
    {
        return CreateExtensionPiece(biome, endOfCurrentPath, numberOfPathPeice, -1, endOfBiome);
    }

    public static PathPiece CreateExtensionPiece(BiomeDefinition biome, PathPiece endOfCurrentPath, int numberOfPathPeice, int extendFromChunkIndex, bool endOfBiome)
    {
        PathPiece pieceToReturn = new PathPiece();
        pieceToReturn.m_Biome = biome;

        // A row with one end always extends from its single chunk, so the per-end branch below
        // runs only after a row with several ends.
        if(endOfCurrentPath.GetNumberOfChunkEnds() == 1)
        {
            extendFromChunkIndex = 0;
        }

        LevelChunkBase chunkTypeToSpawn = LevelChunkSpawner.GetBasicChunk(biome);

        // always spawn an ending chunk if we're at the end of the biome
        if (endOfBiome)
        {
            chunkTypeToSpawn = LevelChunkSpawner.GetEndingChunk(biome);
        }
        //determine what type of chunk to spawn
        else if (numberOfPathPeice % biome.GetMarketSpawnFrequency() == 0 && LevelGenerator.CanSpawnMarkets())
        {
            // Rows are numbered from the start row at 0, so a market frequency of 10 makes rows
            // 10, 20 and 30 markets while markets are allowed.
            chunkTypeToSpawn = LevelChunkSpawner.GetMarketChunk(biome);
            pieceToReturn.isMarketPiece = true;
        }
        else if (numberOfPathPeice % biome.GetConnectingChunkSpawnFrequency() == 0 && biome.HasConnectingChunks())
        {
            chunkTypeToSpawn = LevelChunkSpawner.GetConnectingChunk(biome);
        }
        else if(endOfCurrentPath.GetNumberOfChunkEnds() < 2 && biome.HasSplitChunks() && endOfCurrentPath.GetNumberOfChunkEnds() == 1 && Random.value <= biome.GetChanceToSplit())
        {
            // A split is considered only when the previous row has exactly one end.
            chunkTypeToSpawn = LevelChunkSpawner.GetSplitChunk(biome);
        }
        else if (chunkTypeToSpawn.GetChunkGUID() == endOfCurrentPath.chunks[0].GetChunkGUID())
        {
            // If the basic chunk matches the previous row's first chunk, another basic chunk is
            // drawn once.
            chunkTypeToSpawn = LevelChunkSpawner.GetBasicChunk(biome);
        }

        //spawn the chunk
        if (extendFromChunkIndex < 0)
        {
            // After a single split chunk the previous row has 2 ends, so this row gets 2 copies:
            // index 0 is marked Left and index 1 Right. With more ends, every chunk after the
            // first is marked Right.
            pieceToReturn.chunks = new LevelChunkBase[endOfCurrentPath.GetNumberOfChunkEnds()];
            for (int i = 0; i < pieceToReturn.chunks.Length; i++)
            {
                pieceToReturn.chunks[i] = CreateChunkAtChunkEnd(chunkTypeToSpawn, endOfCurrentPath.GetChunkEndPoint(i));
                if (i == 0)
                {
                    pieceToReturn.chunks[i].EvaluateOuterDecorations(PathPiece.ChunkPositionType.Left);
                }
                else
                {
                    pieceToReturn.chunks[i].EvaluateOuterDecorations(PathPiece.ChunkPositionType.Right);
                }
            }
        }
        else
        {
            pieceToReturn.chunks = new LevelChunkBase[1];
            // extendFromChunkIndex indexes chunks of the previous row, not its ends.
            LevelChunkBase chunkToExtendFrom = endOfCurrentPath.chunks[extendFromChunkIndex];
            pieceToReturn.chunks[0] = CreateChunkAtChunkEnd(chunkTypeToSpawn, chunkToExtendFrom.GetEndPosition());
            pieceToReturn.chunks[0].EvaluateOuterDecorations(PathPiece.ChunkPositionType.Solo);
        }

        return pieceToReturn;
    }

    public static LevelChunkBase CreateChunkAtChunkEnd(LevelChunkBase chunkPrefab, Vector3 chunkEnd)
    {
        LevelChunkBase chunk = Instantiate(chunkPrefab);
        chunk.PositionStartAtPoint(chunkEnd);

        return chunk;
    }

    public BiomeDefinition GetBiome()
    {
        return m_Biome;
    }

    public void SpawnGameplayObjects()
    {
        foreach (LevelChunkBase chunk in chunks)
        {
            chunk.SpawnGameplayObjects();
        }
    }

    public void RunPopulationStart(BiomeDefinition biome)
    {
        foreach (LevelChunkBase chunk in chunks)
        {
            chunk.RunPopulationStart(biome);
        }
    }

    public void RunPopulationUpdate()
    {
        // Visits one chunk per call, wrapping to 0 after the last.
        if(populationUpdateIndex >= chunks.Length)
        {
            populationUpdateIndex = 0;
        }

        chunks[populationUpdateIndex].RunPopulationUpdate();
        populationUpdateIndex++;
    }

    public void RunPopulationComplete()
    {
        foreach (LevelChunkBase chunk in chunks)
        {
            chunk.RunPopulationComplete();
        }
    }

    public LevelChunkInfo GetChunkInfo(int chunkIndex)
    {
        // End indexes can exceed the chunk count in a row with a split, so the index is clamped;
        // with one split chunk, end index 1 reads chunk 0.
        if(chunkIndex >= chunks.Length)
        {
            chunkIndex = chunks.Length - 1;
        }
        return chunks[chunkIndex].GetChunkInfo();
    }

    public bool IsMarketPiece()
    {
        return isMarketPiece;
    }

    /// <summary>
    /// Treats positive z as forward: true as soon as any end has a z below the position's z.
    /// </summary>
    public bool IsPastPiece(Vector3 position)
    {
        int count = 0;

        //go through every chunk and check if the position is past at least 1
        for (int i = 0; i < chunks.Length; i++)
        {
            if (chunks[i].GetType() == typeof(LevelChunkSplit))
            {
                LevelChunkSplit split = (LevelChunkSplit)chunks[i];

                if (split.GetEndPosition(0).z < position.z || split.GetEndPosition(1).z < position.z)
                {
                    return true;
                }
            }
            else
            {
                if (chunks[i].GetEndPosition().z < position.z)
                {
                    return true;
                }
                else
                {
                    count++;
                }
            }
        }

        //if we've tested all of them and none are before the position return false
        return false;
    }

    public int GetIndexOfClosestEnd(Vector3 referencePosition)
    {
        // Uses straight-line distance; ties keep the lower index, and a row with no ends returns
        // 0.
        float closestDistance = float.PositiveInfinity;
        int indexOfChunk = 0;

        for (int i = 0; i < GetNumberOfChunkEnds(); i++)
        {
            float distanceFromEnd = Vector3.Distance(referencePosition, GetChunkEndPoint(i));
            if (distanceFromEnd < closestDistance)
            {
                closestDistance = distanceFromEnd;
                indexOfChunk = i;
            }
        }

        return indexOfChunk;
    }

    /// <summary>
    /// Ends are numbered in chunk order, with a split taking two consecutive indexes; chunks
    /// [basic, split] give end 0 for the basic chunk and ends 1 and 2 for the split. An index past
    /// the last end logs an error and returns Vector3.zero.
    /// </summary>
    public Vector3 GetChunkEndPoint(int endIndex)
    {
        int endCount = 0;
        foreach (LevelChunkBase chunk in chunks)
        {
            if (chunk.GetType() == typeof(LevelChunkSplit))
            {
                LevelChunkSplit split = (LevelChunkSplit)chunk;
                if (endIndex == endCount)
                {
                    return split.GetEndPosition(0);
                }
                else if (endIndex == endCount + 1)
                {
                    return split.GetEndPosition(1);
                }
                else
                {
                    endCount += 2;
                }
            }
            else
            {
                if (endIndex == endCount)
                {
                    return chunk.GetEndPosition();
                }
                else
                {
                    endCount++;
                }
            }
        }

        Debug.LogError("Invalid End Index");
        return Vector3.zero;
    }

    public int GetNumberOfChunkEnds()
    {
        int n = 0;
        foreach (LevelChunkBase chunk in chunks)
        {
            if (chunk.GetType() == typeof(LevelChunkSplit))
            {
                n += 2;
            }
            else
            {
                n++;
            }
        }

        return n;
    }

    /// <summary>
    /// Returns the chunk count, not the end count; the generator compares the two to detect a split
    /// row.
    /// </summary>
    public int GetChunkWidth()
    {
        return chunks.Length;
    }

    /// <summary>
    /// Destroys each chunk's GameObject, then this object.
    /// </summary>
    public void SelfDestruct()
    {
        for (int i = 0; i < chunks.Length; i++)
        {
            Destroy(chunks[i].gameObject);
        }
        Destroy(this);
    }
}
