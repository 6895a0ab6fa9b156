/*
 * Holds one fruit's ordered levels, numbered from 1, and keeps their count at exactly ten.
 */
using System.Collections.Generic;
using UnityEngine;

public class ChallengeSet : ScriptableObject
{
    public const int MAX_FRUIT_LEVEL = 10;

    [SerializeField] List<ChallengeLevel> levels = new List<ChallengeLevel>();

    public ChallengeLevel GetLevel(int levelNumber)
    {
        // Levels above ten map to the last one; for example, 15 returns levels[9]. A number below
        // 1, or a list shorter than the requested level, throws.
        if (levelNumber > MAX_FRUIT_LEVEL)
        {
            levelNumber = MAX_FRUIT_LEVEL;
        }

        return levels[levelNumber - 1];
    }

    public ChallengeLevel[] CheckNumberOfLevelsComparedToMaxLevel()
    {
        List<ChallengeLevel> output = new List<ChallengeLevel>();

        if (levels == null)
        {
            levels = new List<ChallengeLevel>();
        }

        // Padding creates new level objects and returns only those, while trimming destroys the
        // extra level assets.
        if (levels.Count < MAX_FRUIT_LEVEL)
        {
            while (levels.Count < MAX_FRUIT_LEVEL)
            {
                ChallengeLevel cL = ScriptableObject.CreateInstance<ChallengeLevel>();
                levels.Add(cL);
                output.Add(cL);
            }
        }
        else if (levels.Count > MAX_FRUIT_LEVEL)
        {
            while (levels.Count > MAX_FRUIT_LEVEL)
            {
                DestroyImmediate(levels[levels.Count - 1], true);
                levels.RemoveAt(levels.Count - 1);
            }
        }

        return output.ToArray();
    }
}
