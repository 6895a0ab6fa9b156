using UnityEngine;

using I2.Loc;


/// <summary>
/// Scrap from every run adds up towards the goal.
/// </summary>
public class CumulativeScrapCollectedChallenge : Challenge {
    // The scrap the player must collect
    [SerializeField] int scrapToCollect = 3;


    public override string GetDescription() {
        return "Collect " + scrapToCollect.ToString() + " scrap overall";
    }

    public override void SetLocalizedDescription(Localize target, LocalizationParamsManager paramsManager) {
        target.SetTerm("ChallengeDescriptions/CD_ScrapCml");
        paramsManager.SetParameterValue("NUM", scrapToCollect.ToString());
    }

    /// <summary>
    /// Show progress in scrap collected.
    /// </summary>
    /// <param name="progress"></param>
    /// <returns></returns>
    public override string GetProgressText(float progress) {
        int scrapProgress = Mathf.RoundToInt(progress * scrapToCollect);
        if (progress < 1) {
            return scrapProgress.ToString() + "/" + scrapToCollect.ToString();
        } else {
            return LocalizationManager.GetTranslation("ChallengeDescriptions/Complete");
        }
    }

    /// <summary>
    /// Set the goal for this challenge
    /// </summary>
    /// <param name="_scrapToCollect"></param>
    public void SetScrapGoal(int _scrapToCollect) {
        scrapToCollect = _scrapToCollect;
    }

    /// <summary>
    /// Add the scrap collected in the current run to the progress.
    /// </summary>
    /// <returns></returns>
    public override float GetUpdatedProgress(float currentProgress) {
        // Converts the stored fraction back to a whole scrap count, rounded, before adding this
        // run's scrap.
        int currentScrap = Mathf.RoundToInt(currentProgress * scrapToCollect);
        currentScrap += PlayerScoreTracker.GetScrapCollected();

        // Goal 3 with 1 stored and 1 collected now gives 2/3, about 0.67.
        float updatedProgress = Mathf.Clamp01(currentScrap / (float)scrapToCollect);
        if (updatedProgress > currentProgress) {
            return updatedProgress;
        }
        return currentProgress;
    }

    public int GetScrapGoal() {
        return scrapToCollect;
    }
}
