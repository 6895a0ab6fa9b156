using UnityEngine;

using I2.Loc;

/// <summary>
/// Stopwatch based challenge, should the player be in the air for a certain amount of time.
/// </summary>
public class AirTimeChallenge : Challenge {
    [SerializeField] float airTimeToAcheive = 20f;

    /// <summary>
    /// Description of the goal, air time based
    /// </summary>
    /// <returns></returns>
    public override string GetDescription() {
        return "Be in the air " + airTimeToAcheive.ToString() + " seconds in a single run";
    }

    public override void SetLocalizedDescription(Localize target, LocalizationParamsManager paramsManager) {
        target.SetTerm("ChallengeDescriptions/CD_AirTime");
        paramsManager.SetParameterValue("NUM", airTimeToAcheive.ToString());
    }

    /// <summary>
    /// Show progress in seconds in the air.
    /// </summary>
    /// <param name="progress"></param>
    /// <returns></returns>
    public override string GetProgressText(float progress) {
        // With a goal of 20 and progress 0.42 this shows 8/20; the goal is truncated to whole
        // seconds for display.
        float airTimeProgress = (progress * airTimeToAcheive);
        // Reaching 1 shows the localized Complete text instead of numbers.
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
    /// Progress from the air time of the current run.
    /// </summary>
    /// <returns></returns>
    public override float GetUpdatedProgress(float currentProgress) {
        // A goal of 0 divides to infinity or NaN before clamping.
        float updatedProgress = Mathf.Clamp01(PlayerScoreTracker.GetTotalAirTime() / airTimeToAcheive);
        // Progress never decreases; a shorter run keeps the best fraction so far.
        if (updatedProgress > currentProgress) {
            return updatedProgress;
        }
        return currentProgress;
    }

    public float GetAirTimeGoal() {
        return airTimeToAcheive;
    }
}
