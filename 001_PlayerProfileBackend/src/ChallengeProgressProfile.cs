/*
 * Keeps challenge progress per fruit type and converts it to and from a save chunk. Keys are built
 * from the fruit name, such as <fruit>_level, <fruit>_challenge_0 and <fruit>_rewardCollected_0.
 * Lookups create default progress on demand, so saving writes only fruits that were looked up or
 * loaded, while loading creates an entry for every fruit type.
 */
using System.Collections.Generic;
using UnityEngine;

public class ChallengeProgressProfile
{
    private Dictionary<FruitTypes, ChallengeLevelProgress> progressDictionary = new Dictionary<FruitTypes, ChallengeLevelProgress>();

    public ChallengeLevelProgress GetProgress(FruitTypes fruitType)
    {
        if (progressDictionary.ContainsKey(fruitType))
        {
            return progressDictionary[fruitType];
        }

        // A missing fruit gets level 1 with zeroed progress, and that entry is stored so later
        // saves include it.
        ChallengeLevelProgress newProgress = new ChallengeLevelProgress();
        progressDictionary.Add(fruitType, newProgress);
        return progressDictionary[fruitType];
    }

    public SaveChunk GetSavableChunk()
    {
        SaveChunk output = new SaveChunk();
        foreach (KeyValuePair<FruitTypes, ChallengeLevelProgress> keyVal in progressDictionary)
        {
            output.UpdateData(keyVal.Key.ToString() + "_level", keyVal.Value.GetCurrentLevel());

            for (int i = 0; i < ChallengeLevel.CHALLENGES_PER_LEVEL; i++)
            {
                output.UpdateData(keyVal.Key.ToString() + "_challenge_" + i, (double)keyVal.Value.GetProgress(i));
                // A bool's hash code is 1 for true and 0 for false, which the loader reads back as
                // value greater than 0.
                output.UpdateData(keyVal.Key.ToString() + "_rewardCollected_" + i, keyVal.Value.HasCollectedReward(i).GetHashCode());
            }
        }

        return output;
    }

    public void LoadFromChunk(SaveChunk saveChunk)
    {
        // Entries are added with Add, so this needs an empty dictionary: it throws if any fruit
        // was already looked up or loaded, and so must run before any GetProgress.
        foreach (FruitTypes ft in System.Enum.GetValues(typeof(FruitTypes)))
        {
            ChallengeLevelProgress progressForFruit = new ChallengeLevelProgress();
            int currentLevel = 0;
            // Missing keys keep the defaults of a new progress object. A saved level goes through
            // SetCurrentLevel, so it is clamped to 1 through 10.
            if (saveChunk.GetData(ft.ToString() + "_level", ref currentLevel))
            {
                progressForFruit.SetCurrentLevel(currentLevel, false);
            }

            for (int i = 0; i < ChallengeLevel.CHALLENGES_PER_LEVEL; i++)
            {
                double challengeProgress = 0;
                if (saveChunk.GetData(ft.ToString() + "_challenge_" + i, ref challengeProgress))
                {
                    progressForFruit.SetProgress(i, (float)challengeProgress);
                }

                int rewardCollected = 0;
                if (saveChunk.GetData(ft.ToString() + "_rewardCollected_" + i, ref rewardCollected))
                {
                    progressForFruit.SetRewardCollected(i, rewardCollected > 0);
                }
            }

            progressDictionary.Add(ft, progressForFruit);
        }
    }
}
