using UnityEngine;

using I2.Loc;

/// <summary>
/// Counts only scrap collected in the current run; the best run is kept.
/// </summary>
public class ScrapCollectedChallenge : Challenge {
    // The scrap the player must collect
    [SerializeField] int scrapToCollect = 20;

    public override string GetDescription() {
        return "Collect " + scrapToCollect.ToString() + " scrap in a single run";
    }

    public override void SetLocalizedDescription(Localize target, LocalizationParamsManager paramsManager) {
        target.SetTerm("ChallengeDescriptions/CD_Scrap");
        paramsManager.SetParameterValue("NUM", scrapToCollect.ToString());
    }

    /// <summary>
    /// Show progress in scrap collected.
    /// </summary>
    /// <param name="progress"></param>
    /// <returns></returns>
    public override string GetProgressText(float progress) {
        // With goal 20 and progress 0.37 this shows 7/20.
        int scrapProgress = (int)(progress * scrapToCollect);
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
    /// Progress from the scrap collected in the current run.
    /// </summary>
    /// <returns></returns>
    public override float GetUpdatedProgress(float currentProgress) {
        // Collecting 5 with goal 20 gives 0.25; it replaces stored progress only if higher.
        float updatedProgress = Mathf.Clamp01((float)PlayerScoreTracker.GetScrapCollected() / scrapToCollect);
        if (updatedProgress > currentProgress) {
            return updatedProgress;
        }
        return currentProgress;
    }

    public int GetScrapGoal() {
        return scrapToCollect;
    }
}
