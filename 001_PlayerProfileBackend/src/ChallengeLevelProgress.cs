/*
 * Holds a player's progress for one fruit: a current level, plus a progress value and a
 * reward-collected flag for each of the level's three challenges. Index arguments are not checked,
 * so any index outside 0 to 2 throws from the array access.
 */
using UnityEngine;

public class ChallengeLevelProgress
{
    private float[] challengeProgress;
    private bool[] challengeRewardsCollected;
    private int currentLevel;

    public ChallengeLevelProgress(float[] _challengeProgress, bool[] _challengeRewardsCollected, int _currentLevel)
    {
        // The arrays are always sized to three. Longer input is cut off, shorter input leaves the
        // rest at 0 and false, and both input arrays must be non-null.
        challengeProgress = new float[ChallengeLevel.CHALLENGES_PER_LEVEL];
        for (int i = 0; i < _challengeProgress.Length; i++)
        {
            if (i < ChallengeLevel.CHALLENGES_PER_LEVEL)
            {
                challengeProgress[i] = _challengeProgress[i];
            }
            else
            {
                break;
            }
        }

        challengeRewardsCollected = new bool[ChallengeLevel.CHALLENGES_PER_LEVEL];
        for (int i = 0; i < _challengeRewardsCollected.Length; i++)
        {
            if(i < ChallengeLevel.CHALLENGES_PER_LEVEL)
            {
                challengeRewardsCollected[i] = _challengeRewardsCollected[i];
            }
            else
            {
                break;
            }
        }

        // Only the upper bound is applied here, so a level of 0 is kept as is; SetCurrentLevel
        // instead clamps to 1 through 10.
        if (_currentLevel > ChallengeSet.MAX_FRUIT_LEVEL)
        {
            _currentLevel = ChallengeSet.MAX_FRUIT_LEVEL;
        }
        currentLevel = _currentLevel;
    }

    public ChallengeLevelProgress()
    {
        challengeProgress = new float[ChallengeLevel.CHALLENGES_PER_LEVEL];
        challengeRewardsCollected = new bool[ChallengeLevel.CHALLENGES_PER_LEVEL];
        currentLevel = 1;
    }

    public bool HasCollectedReward(int challengeIndex)
    {
        return challengeRewardsCollected[challengeIndex];
    }

    public void SetRewardCollected(int challengeIndex, bool value)
    {
        challengeRewardsCollected[challengeIndex] = value;
    }

    public float GetProgress(int challengeIndex)
    {
        return challengeProgress[challengeIndex];
    }

    public void SetProgress(int challengeIndex, float progressPercentage)
    {
        challengeProgress[challengeIndex] = progressPercentage;
    }

    public int GetCurrentLevel()
    {
        return currentLevel;
    }

    public void SetCurrentLevel(int newLevel, bool resetChallengeProgress)
    {
        // For example, 0 becomes 1 and 12 becomes 10. Passing true also clears every progress
        // value and collected flag.
        currentLevel = Mathf.Clamp(newLevel, 1, ChallengeSet.MAX_FRUIT_LEVEL);
        if (resetChallengeProgress)
        {
            for (int i = 0; i < challengeProgress.Length; i++)
            {
                challengeProgress[i] = 0.0f;
            }

            for (int i = 0; i < challengeRewardsCollected.Length; i++)
            {
                challengeRewardsCollected[i] = false;
            }
        }
    }
}
