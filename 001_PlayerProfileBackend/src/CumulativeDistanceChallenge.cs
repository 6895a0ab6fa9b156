using UnityEngine;

using I2.Loc;

/// <summary>
/// Distance from every run adds up towards the goal, stored as a 0 to 1 fraction of
/// distanceToAcheive.
/// </summary>
public class CumulativeDistanceChallenge : Challenge {
    // The distanced the player must travel, m/km
    [SerializeField] float distanceToAcheive = 100f;

    public override string GetDescription() {
        return "Roll " + StringUtilities.FormatDistanceOutput(distanceToAcheive) + " overall";
    }

    public override void SetLocalizedDescription(Localize target, LocalizationParamsManager paramsManager) { 
        target.SetTerm("ChallengeDescriptions/CD_DistanceCml");
        paramsManager.SetParameterValue("NUM", StringUtilities.FormatDistanceOutput(distanceToAcheive));
    }

    /// <summary>
    /// Show progress in meters travelled.
    /// </summary>
    /// <param name="progress"></param>
    /// <returns></returns>
    public override string GetProgressText(float progress) {
        float distanceProgress = (progress * distanceToAcheive);
        if (progress < 1) {
            // Both values go through the same distance formatting, so progress and goal show in
            // matching units.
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
    /// Add the distance of the current run to the progress.
    /// </summary>
    /// <returns></returns>
    public override float GetUpdatedProgress(float currentProgress) {
        FruitTypes equippedFruitType = PlayerCharacter.GetEquippedFruit().GetDefinition().GetFruitType();

        // Goal 100 with progress 0.25 is 25 meters; a 30 meter run brings it to 55, or 0.55.
        float currentDistance = currentProgress * distanceToAcheive;
        currentDistance += PlayerScoreTracker.GetDistanceTravelled();

        // Capped at 1; a zero goal makes the division undefined before the clamp.
        float updatedProgress = Mathf.Clamp01(currentDistance / distanceToAcheive);
        if (updatedProgress > currentProgress) {
            return updatedProgress;
        }
        return currentProgress;
    }

    public float GetDistanceGoal() {
        return distanceToAcheive;
    }
}
