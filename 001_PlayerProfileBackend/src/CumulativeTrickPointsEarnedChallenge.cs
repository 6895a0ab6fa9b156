using UnityEngine;

using I2.Loc;


/// <summary>
/// Trick points from every run add up towards the goal.
/// </summary>
public class CumulativeTrickPointsEarnedChallenge : Challenge {
    // The trick points the player must earn
    [SerializeField] int pointsToEarn = 20;

    public override string GetDescription() {
        return "Earn " + pointsToEarn.ToString() + " trick points overall";
    }

    public override void SetLocalizedDescription(Localize target, LocalizationParamsManager paramsManager) {
        target.SetTerm("ChallengeDescriptions/CD_TricksCml");
        paramsManager.SetParameterValue("NUM", pointsToEarn.ToString());
    }

    /// <summary>
    /// Show progress in trick points earned.
    /// </summary>
    /// <param name="progress"></param>
    /// <returns></returns>
    public override string GetProgressText(float progress) {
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
    /// Add the trick points of the current run to the progress.
    /// </summary>
    /// <returns></returns>
    public override float GetUpdatedProgress(float currentProgress) {
        // The stored fraction is turned back into points, unrounded, before the run's points are
        // added.
        float currentPoints = currentProgress * pointsToEarn;
        currentPoints += PlayerScoreTracker.GetTrickPoints();

        // Goal 20 with 10 stored and 6 earned gives 16/20, or 0.8.
        float updatedProgress = Mathf.Clamp01(currentPoints / pointsToEarn);
        if (updatedProgress > currentProgress) {
            return updatedProgress;
        }
        return currentProgress;
    }

    public int GetPointsGoal() {
        return pointsToEarn;
    }
}
