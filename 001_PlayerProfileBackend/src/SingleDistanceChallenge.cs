using UnityEngine;

using I2.Loc;

/// <summary>
/// Singular distance based challenge, be the first to achieve it
/// </summary>
[System.Serializable]
public class SingleDistanceChallenge : Challenge {
    // The distance the player must travel, m/km
    [SerializeField] float distanceToAcheive = 100f;

    /// <summary>
    /// Description of the goal, Distance based
    /// </summary>
    /// <returns></returns>
    public override string GetDescription() {
        return "Roll " + StringUtilities.FormatDistanceOutput(distanceToAcheive) + " in a single run";
    }

    public override void SetLocalizedDescription(Localize target, LocalizationParamsManager paramsManager) {
        target.SetTerm("ChallengeDescriptions/CD_Distance");
        paramsManager.SetParameterValue("NUM", StringUtilities.FormatDistanceOutput(distanceToAcheive));
    }

    /// <summary>
    /// Show progress in meters travelled.
    /// </summary>
    /// <param name="progress"></param>
    /// <returns></returns>
    public override string GetProgressText(float progress) {
        // With goal 100 and progress 0.4 this formats 40 against 100.
        float distanceProgress = (progress * distanceToAcheive);
        if (progress < 1) {
            return StringUtilities.FormatDistanceOutput(distanceProgress) + "/" + StringUtilities.FormatDistanceOutput(distanceToAcheive);
        } else {
            return LocalizationManager.GetTranslation("ChallengeDescriptions/Complete");
        }
    }

    /// <summary>
    /// Set the goal for this challenge
    /// </summary>
    /// <param name="meters"></param>
    public void SetDistanceGoal(float meters) {
        distanceToAcheive = meters;
    }

    /// <summary>
    /// Progress from the distance of the current run.
    /// </summary>
    /// <returns></returns>
    public override float GetUpdatedProgress(float currentProgress) {
        // Clamped to 0 to 1; distance beyond the goal still reads as complete.
        float updatedProgress = Mathf.Clamp01(PlayerScoreTracker.GetDistanceTravelled() /distanceToAcheive);
        // A shorter run never lowers the stored best.
        if(updatedProgress > currentProgress) {
            return updatedProgress;
        }
        return currentProgress;
    }

    public float GetDistanceGoal() {
        return distanceToAcheive;
    }
}
