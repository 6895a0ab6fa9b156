using UnityEngine;

/// <summary>
/// Holds the profile for unlocking Achievements
/// </summary>
public class AchievementProfile {

    int achievementProgress = 0;

    /// <summary>
    /// Check to see if we need to unlock on something. 
    /// Add the appropriate bitwise operation and unlock the achievement.
    /// </summary>
    /// <param name="achievement"></param>
    public void UpdateUnlockStatus(AchievementTypes achievement) {
        if (CheckAchievementStatus(achievement))
            return;

        // With progress 0b0101 and an achievement value 0b0010, progress becomes 0b0111.
        achievementProgress = achievementProgress | (int)achievement;
        Debug.Log("UNLOCKED ACHIEVEMENT! - " + achievement.ToString());
    }

    public bool CheckAchievementStatus(AchievementTypes achievement) {
        // True when all bits of the achievement are already set; a value of zero would always
        // count as unlocked.
        if (achievementProgress == (achievementProgress | (int)achievement))
            return true;
        else
            return false;
    }

    #region Save Profile
    public SaveChunk GetSaveableChunk() {
        SaveChunk saveChunk = new SaveChunk();

        // Saved under the key achievementProgress; changing the key loses previously saved
        // unlocks.
        saveChunk.UpdateData("achievementProgress", achievementProgress);
        return saveChunk;
    }

    public void LoadFromChunk(SaveChunk saveChunk) {
        saveChunk.GetData("achievementProgress", ref achievementProgress);
    }
    #endregion
}
