/*
 * Pairs a fruit's saved challenge progress with the level definition that progress is measured
 * against.
 */
using UnityEngine;

public class ChallengeLevelInfo
{
    public ChallengeLevelProgress progress;
    public ChallengeLevel levelDefinition;

    public ChallengeLevelInfo(ChallengeLevelProgress _progress, ChallengeLevel _levelDefinition)
    {
        progress = _progress;
        levelDefinition = _levelDefinition;
    }
}
