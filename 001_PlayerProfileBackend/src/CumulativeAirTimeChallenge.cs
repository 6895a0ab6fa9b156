using UnityEngine;

using I2.Loc;

/// <summary>
/// Stopwatch based challenge, should the player be in the air for a certain amount of time.
/// </summary>
public class CumulativeAirTimeChallenge : Challenge {
    [SerializeField] float airTimeToAcheive = 20f;

    /// <summary>
    /// Description of the goal, air time based
    /// </summary>
    /// <returns></returns>
    public override string GetDescription() {
        return "Be in the air " + airTimeToAcheive.ToString() + " seconds overall";
    }

    public override void SetLocalizedDescription(Localize target, LocalizationParamsManager paramsManager) {
        target.SetTerm("ChallengeDescriptions/CD_AirTimeCml");
        paramsManager.SetParameterValue("NUM", airTimeToAcheive.ToString());
    }

    /// <summary>
    /// Show progress in seconds in the air.
    /// </summary>
    /// <param name="progress"></param>
    /// <returns></returns>
    public override string GetProgressText(float progress) {
        float airTimeProgress = (progress * airTimeToAcheive);
        if (progress < 1) {
            return Mathf.FloorToInt(airTimeProgress).ToString() + "/" + ((int)airTimeToAcheive).ToString();
        } else {
            return LocalizationManager.GetTranslation("ChallengeDescriptions/Complete");
        }
    }

    /// <summary>
    /// Set the goal for this challenge
    /// </summary>
    /// <param name="_timeInAir"></param>
    public void SetAirTimeGoal(float _timeInAir) {
        airTimeToAcheive = _timeInAir;
    }

    /// <summary>
    /// Add the air time of the current run to the progress.
    /// </summary>
    /// <returns></returns>
    public override float GetUpdatedProgress(float currentProgress) {
        // Converts the stored fraction back to seconds; with goal 20, progress 0.5 and a 4 second
        // run this gives 14 seconds, or 0.7.
        float currentAirTime = currentProgress * airTimeToAcheive;
        currentAirTime += PlayerScoreTracker.GetTotalAirTime();

        // Clamped at 1, so air time beyond the goal is not kept.
        float updatedProgress = Mathf.Clamp01(currentAirTime / airTimeToAcheive);
        // The sum only grows, but the check also keeps a stored value when the run adds nothing.
        if (updatedProgress > currentProgress) {
            return updatedProgress;
        }
        return currentProgress;
    }

    public float GetAirTimeGoal() {
        return airTimeToAcheive;
    }
}
