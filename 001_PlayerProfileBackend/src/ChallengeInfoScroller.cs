/*
 * Shows one challenge at a time for a fruit type, with a localized level title and a
 * completed-count label. InitWithFruitType must run first: it stores the fruit and starts on the
 * first incomplete challenge. IterateViewedChallenge steps through the challenges with wraparound.
 * Each change rerenders through UpdateInfo, which rereads the challenge info every time.
 */
using I2.Loc;
using UnityEngine;

public class ChallengeInfoScroller : MonoBehaviour
{
    private const float SWIPE_IN_DISTANCE = 2.0f;
    private const float SWIPE_IN_TIME = 0.2f;

    [SerializeField] UI_SingleChallengeDisplayer challengeDisplayer;
    [SerializeField] LocalizationParamsManager challengeLevelTitleParams;
    [SerializeField] LocalizationParamsManager challengeCountParams;
    int currentChallengeIndex = 0;
    FruitTypes m_FruitType;
    
    public void InitWithFruitType(FruitTypes fruitType)
    {
        m_FruitType = fruitType;

        ChallengeLevelInfo challengeInfo = ChallengeHandler.GetChallengeInfo(m_FruitType);

        // The flag keeps the first incomplete index rather than the last. If every challenge is
        // complete, currentChallengeIndex keeps its previous value (0 on a fresh instance).
        bool foundFirstIncomplete = false;
        for (int i = 0; i < ChallengeLevel.CHALLENGES_PER_LEVEL; i++)
        {
            if (!foundFirstIncomplete && challengeInfo.progress.GetProgress(i) < 1.0f)
            {
                currentChallengeIndex = i;
                foundFirstIncomplete = true;
            }
        }
        UpdateInfo();
    }

    public void UpdateInfo()
    {
        ChallengeLevelInfo challengeInfo = ChallengeHandler.GetChallengeInfo(m_FruitType);
        // FRUIT receives the translated fruit name, and LVL receives the current challenge level.
        challengeLevelTitleParams.SetParameterValue("FRUIT", LocalizationManager.GetTranslation(StringUtilities.GetFruitTypeLocalizationTerm(m_FruitType)), false);
        
        challengeLevelTitleParams.SetParameterValue("LVL", challengeInfo.progress.GetCurrentLevel().ToString());

        int completeCount = 0;
        for (int i = 0; i < ChallengeLevel.CHALLENGES_PER_LEVEL; i++)
        {
            // Progress of 1.0 or more counts as complete, the inverse of the < 1.0 test used to
            // find the starting challenge.
            if (challengeInfo.progress.GetProgress(i) >= 1.0f)
            {
                completeCount++;
            }
        }

        // With two challenges complete and N per level, the label reads "2/N".
        string challengeCountString = completeCount.ToString() + "/" + ChallengeLevel.CHALLENGES_PER_LEVEL;
        challengeCountParams.SetParameterValue("COUNT", challengeCountString);

        challengeDisplayer.UpdateData(challengeInfo, currentChallengeIndex);
    }
    
    public void IterateViewedChallenge(int direction)
    {
        currentChallengeIndex += direction;

        // direction is expected to be +1 or -1. Stepping past the end goes to 0, and stepping
        // before 0 goes to the last index. Larger steps clamp to these ends rather than wrapping
        // by modulo.
        if (currentChallengeIndex >= ChallengeLevel.CHALLENGES_PER_LEVEL)
            currentChallengeIndex = 0;
        else if (currentChallengeIndex < 0)
            currentChallengeIndex = ChallengeLevel.CHALLENGES_PER_LEVEL - 1;

        UpdateInfo();
    }
}
