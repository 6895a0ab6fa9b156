using UnityEngine;

using I2.Loc;

/// <summary>
/// Singular mounts based challenge, use the mounts in a single run
/// </summary>
public class MountsUsedChallenge : Challenge {
    // The mounts the player must use
    [SerializeField] int mountsToAcheive = 3;

    public override string GetDescription() {
        if(mountsToAcheive == 1) {
            return "Use " + mountsToAcheive.ToString() + " mount";
        } else {
            return "Use " + mountsToAcheive.ToString() + " mounts in a single run";
        }
    }

    public override void SetLocalizedDescription(Localize target, LocalizationParamsManager paramsManager) {
        target.SetTerm("ChallengeDescriptions/CD_Mounts");
        paramsManager.SetParameterValue("NUM", mountsToAcheive.ToString());
    }

    /// <summary>
    /// Show progress in mounts used.
    /// </summary>
    /// <param name="progress"></param>
    /// <returns></returns>
    public override string GetProgressText(float progress) {
        // Truncates, so progress just under a whole mount shows the lower count.
        int mountsProgress = (int)(progress * mountsToAcheive);
        if (progress < 1) {
            return mountsProgress.ToString() + "/" + mountsToAcheive.ToString();
        } else {
            return LocalizationManager.GetTranslation("ChallengeDescriptions/Complete");
        }
    }

    /// <summary>
    /// Set the goal for this challenge
    /// </summary>
    /// <param name="_mountsToAcheive"></param>
    public void SetMountsGoal(int _mountsToAcheive) {
        mountsToAcheive = _mountsToAcheive;
    }

    /// <summary>
    /// Progress from the mounts used in the current run.
    /// </summary>
    /// <returns></returns>
    public override float GetUpdatedProgress(float currentProgress) {
        // Casting both to float keeps partial progress; integer division would give 0 until the
        // goal is met.
        float updatedProgress = Mathf.Clamp01((float)PlayerScoreTracker.GetMountsEntered() / (float)mountsToAcheive);
        if (updatedProgress > currentProgress) {
            return updatedProgress;
        }
        return currentProgress;
    }

    public int GetMountsGoal() {
        return mountsToAcheive;
    }
}
