using UnityEngine;

using I2.Loc;

/// <summary>
/// Counts only the current run's trick points; the best run is kept.
/// </summary>
public class TrickPointsEarnedChallenge : Challenge {
    // The trick points the player must earn
    [SerializeField] int pointsToEarn = 20;

    public override string GetDescription() {
        return "Earn " + pointsToEarn.ToString() + " trick points in a single run";
    }

    public override void SetLocalizedDescription(Localize target, LocalizationParamsManager paramsManager) {
        target.SetTerm("ChallengeDescriptions/CD_Tricks");
        paramsManager.SetParameterValue("NUM", pointsToEarn.ToString());
    }

    /// <summary>
    /// Show progress in trick points earned.
    /// </summary>
    /// <param name="progress"></param>
    /// <returns></returns>
    public override string GetProgressText(float progress) {
        // Truncates, so 0.99 of 20 shows 19/20 until progress reaches 1.
        int pointsProgress = (int)(progress * pointsToEarn);
        if (progress < 1) {
            return pointsProgress.ToString() + "/" + pointsToEarn.ToString();
        } else {
            return LocalizationManager.GetTranslation("ChallengeDescriptions/Complete");
        }
    }

    /// <summary>
    /// Set the goal for this challenge
    /// </summary>
    /// <param name="_pointsToEarn"></param>
    public void SetPointsGoal(int _pointsToEarn) {
        pointsToEarn = _pointsToEarn;
    }

    /// <summary>
    /// Progress from the trick points of the current run.
    /// </summary>
    /// <returns></returns>
    public override float GetUpdatedProgress(float currentProgress) {
        // Progress only rises, and a higher run value replaces the stored one.
        float updatedProgress = Mathf.Clamp01(PlayerScoreTracker.GetTrickPoints() / pointsToEarn);
        if (updatedProgress > currentProgress) {
            return updatedProgress;
        }
        return currentProgress;
    }

    public int GetPointsGoal() {
        return pointsToEarn;
    }
}
