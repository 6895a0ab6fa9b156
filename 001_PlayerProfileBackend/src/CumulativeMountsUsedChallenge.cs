using UnityEngine;

using I2.Loc;

/// <summary>
/// Use X amount of mounts overall
/// </summary>
public class CumulativeMountsUsedChallenge : Challenge {
    // The mounts the player must use
    [SerializeField] int mountsToAcheive = 3;

    public override string GetDescription() {
        // A goal of exactly 1 uses the singular wording, which also drops the word overall.
        if (mountsToAcheive == 1) {
            return "Use " + mountsToAcheive.ToString() + " mount";
        } else {
            return "Use " + mountsToAcheive.ToString() + " mounts overall";
        }

    }

    public override void SetLocalizedDescription(Localize target, LocalizationParamsManager paramsManager) {
        target.SetTerm("ChallengeDescriptions/CD_MountsCml");
        paramsManager.SetParameterValue("NUM", mountsToAcheive.ToString());
    }

    /// <summary>
    /// Show progress in mounts used.
    /// </summary>
    /// <param name="progress"></param>
    /// <returns></returns>
    public override string GetProgressText(float progress) {
        // Rounds, so with goal 3 and progress 0.6666 this shows 2/3.
        int countMountsProgress = Mathf.RoundToInt(progress * mountsToAcheive);
        if (progress < 1) {
            return countMountsProgress.ToString() + "/" + mountsToAcheive.ToString();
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
    /// Add the mounts used in the current run to the progress.
    /// </summary>
    /// <returns></returns>
    public override float GetUpdatedProgress(float currentProgress) {
        FruitTypes equippedFruitType = PlayerCharacter.GetEquippedFruit().GetDefinition().GetFruitType();

        // Rebuilding the count from a float fraction rounds; with goal 3, a stored 0.6666
        // becomes 2.
        int currentMounts = Mathf.RoundToInt(currentProgress * mountsToAcheive);
        currentMounts += PlayerScoreTracker.GetMountsEntered();

        // Integer goal is cast to float so the division is not integer division.
        float updatedProgress = Mathf.Clamp01(currentMounts / (float)mountsToAcheive);
        if (updatedProgress > currentProgress) {
            return updatedProgress;
        }
        return currentProgress;
    }

    public int GetMountsGoal() {
        return mountsToAcheive;
    }
}
