using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using EasyMobile;

/// <summary>
/// Class that handles some of the achievements.
/// </summary>
public class AchievementHandler : MonoBehaviour {
    /// <summary>
    /// First instance to Start wins; later ones remove only their own component, not the
    /// GameObject.
    /// </summary>
    static AchievementHandler instance;
    /// <summary>
    /// Tracks delayed unlocks in flight per achievement so the same one is not queued twice.
    /// </summary>
    Dictionary<AchievementTypes, IEnumerator> runningCoroutines = new Dictionary<AchievementTypes, IEnumerator>();

    private void Start() {
        if (instance == null) {
            instance = this;
        } else if (instance != this) {
            Destroy(this);
        }
    }

    static bool CheckInstance() {
        if(instance == null) {
            Debug.LogError("There is no AchievementHandler instance.");
            return false;
        }
        return true;
    }

    // Unlock the achievement locally and at the game services
    public static void UnlockAchievement(AchievementTypes achievementType) {
        if (!CheckInstance()) {
            return;
        }

        if (!ServicesSignInHandler.IsSignedIn()) {
            return;
        }

        PlayerProfileHandler.GetAchievementProfile().UpdateUnlockStatus(achievementType);
        // The enum name is used as the achievement id at the game services, so renaming an enum
        // value changes the id sent.
        GameServices.UnlockAchievement(achievementType.ToString());
    }

    //only update achievement if the achievement is not yet unlocked
    public static void UpdateAchievementProgress(AchievementTypes achievementType, float percent) {
        if (PlayerProfileHandler.GetAchievementProfile().CheckAchievementStatus(achievementType)) {
            return;
        }

        if (!CheckInstance()) {
            return;
        }

        if (!ServicesSignInHandler.IsSignedIn()) {
            return;
        }

        GameServices.ReportAchievementProgress(achievementType.ToString(), percent);
    }

    /// <summary>
    /// Method to call when we want to delay unlocking an achievement
    /// </summary>
    /// <param name="achievementType"></param>
    public static void DelayAchievementUnlock(AchievementTypes achievementType, float waitTime) {
        if (!CheckInstance()) {
            return;
        }

        if (!ServicesSignInHandler.IsSignedIn()) {
            return;
        }

        // Skip if already unlocked
        if (PlayerProfileHandler.GetAchievementProfile().CheckAchievementStatus(achievementType)) {
            return;
        }


        // Stop double request:
        if (!instance.runningCoroutines.ContainsKey(achievementType)) {
            IEnumerator enumerator = instance.DelayAchievement(achievementType, waitTime);
            instance.runningCoroutines.Add(achievementType, enumerator);
            instance.StartCoroutine(enumerator);
        } else {
            // Dont duplicate requests
            return;
        }
    }

    /// <summary>
    /// Coroutine to delay an achievement's unlocking
    /// </summary>
    /// <param name="achievementType"></param>
    /// <param name="waitTime"></param>
    /// <returns></returns>
    IEnumerator DelayAchievement(AchievementTypes achievementType, float waitTime) {
        // Uses real time, so slow motion or pause does not stretch the delay.
        yield return new WaitForSecondsRealtime(waitTime);

        //point of return where the achievement is unlocked in the profile and at the game services
        UnlockAchievement(achievementType);
        runningCoroutines.Remove(achievementType);
    }
}
