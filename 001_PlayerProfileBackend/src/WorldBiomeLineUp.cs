/*
 * Lays biomes end to end along the run distance. Each entry's length adds to a running total, and
 * a distance belongs to the first biome whose cumulative end is greater than it. The lookups turn
 * a starting distance into the current biome, the next biome, or the distance at which the current
 * biome ends. Biomes are loaded by the file name of their stored asset path, and a separate
 * reference names the tutorial biome.
 */
using System;
using UnityEngine;

[CreateAssetMenu(menuName = "Game Data/World Biome LineUp")]
public class WorldBiomeLineUp : ScriptableObject
{
    #region Fields

    [SerializeField]
    [AssetReferenceType(typeof(BiomeDefinition))]
    public string tutorialBiome;

    [SerializeField]
    private BiomeLineUpEntry[] biomes;

    #endregion Fields

    #region Methods

    public BiomeDefinition GetTutorialBiome()
    {
        if (!string.IsNullOrEmpty(tutorialBiome))
        {
            // Only the file name without its extension is passed to AssetLoader; the directory and
            // extension of the stored path are dropped.
            return AssetLoader.LoadBiome(System.IO.Path.GetFileNameWithoutExtension(tutorialBiome));
        }
        else
        {
            Debug.LogError("No Biome Reference");
            return null;
        }
    }

    /// <summary>
    /// With lengths 100, 200 and 300, a distance of 150 passes the total of 100, stops at 300 and
    /// picks index 1. A distance of 600 or more never breaks, so the last biome is used.
    /// </summary>
    public BiomeDefinition GetStartingBiome(float startingDistance)
    {
        float currentStartingDistance = 0;

        string reference = string.Empty;

        for (int i = 0; i < biomes.Length; i++)
        {
            currentStartingDistance += biomes[i].lengthOfBiome;

            reference = biomes[i].biomeReference;

            if (startingDistance < currentStartingDistance)
            {
                break;
            }
        }

        // An empty reference logs an error and returns null, including when the biomes array is
        // empty.
        if (!string.IsNullOrEmpty(reference))
        {
            return AssetLoader.LoadBiome(System.IO.Path.GetFileNameWithoutExtension(reference));            
        }
        else
        {
            Debug.LogError("No Biome Reference");
            return null;
        }
    }

    public BiomeDefinition GetUpcomingBiome(float startingDistance)
    {
        float currentStartingDistance = 0;

        string reference = string.Empty;

        for (int i = 0; i < biomes.Length; i++)
        {
            currentStartingDistance += biomes[i].lengthOfBiome;

            // Clamped so that the upcoming biome of the last entry is that entry itself: with
            // three biomes, a distance of 400 gives index 2 for both the current and the upcoming
            // biome.
            int index = Mathf.Clamp(i + 1, 0, biomes.Length - 1);

            reference = biomes[index].biomeReference;

            if (startingDistance < currentStartingDistance)
            {
                break;
            }
        }

        if (!string.IsNullOrEmpty(reference))
        {
            return AssetLoader.LoadBiome(System.IO.Path.GetFileNameWithoutExtension(reference));
        }
        else
        {
            Debug.LogError("No Biome Reference");
            return null;
        }
    }

    /// <summary>
    /// Returns the absolute end of the current biome, not the gap that remains: with lengths 100
    /// and 200, a distance of 150 returns 300.
    /// </summary>
    public float GetDistanceToNextBiome(float startingDistance)
    {
        float currentStartingDistance = 0;

        for (int i = 0; i < biomes.Length; i++)
        {
            currentStartingDistance += biomes[i].lengthOfBiome;

            if (startingDistance < currentStartingDistance)
            {
                return currentStartingDistance;
            }
        }

        return float.PositiveInfinity;
    }

    #endregion Methods

    #region Structs

    [Serializable]
    public struct BiomeLineUpEntry
    {
        /// <summary>
        /// One segment of the line-up: the asset path of its biome and the distance it covers.
        /// </summary>
        [AssetReferenceType(typeof(BiomeDefinition))]
        public string biomeReference;
        public float lengthOfBiome;
    }

    #endregion Structs
}
