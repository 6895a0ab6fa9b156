/*
 * Contract for chunk populators: start with a biome, update, then complete.
 */
using UnityEngine;

public interface IChunkPopulator
{
    void ConfirmPopulatorOnChunk();

    void PopulationStart(BiomeDefinition biome);
    void PopulationUpdate();
    void PopulationComplete();
}
