/*
 * Player settings held in static fields with default values. Setters store a value and, for music,
 * sound effects and battery saver, pass it straight on to AudioManager or QualitySettings.
 * LoadFromSaveChunk reads stored integers back through those setters, GetSavableChunk writes them
 * out as integers, and ApplyAllSettings replays the current values through the setters so the
 * engine side effects match the stored state.
 */
using UnityEngine;

public static class GameSettings
{
    public enum SwipeSensativity
    {
        Low,
        Medium,
        High
    }

    private const float LOW_SWIPE_SENSATIVITY = 1.0f;
    private const float MED_SWIPE_SENSATIVITY = 2.0f;
    private const float HIG_SWIPE_SENSATIVITY = 3.0f;

    private static SwipeSensativity swipeSensativity = SwipeSensativity.Medium;
    private static bool musicOn = true;
    private static bool sfxOn = true;
    private static bool vibrateOn = true;
    private static bool batterySaverOn = false;

    /// <summary>
    /// Maps the level to a multiplier, e.g. High gives 3.0. The fallback runs only for a value
    /// outside the three names, such as an out-of-range integer cast in LoadFromSaveChunk.
    /// </summary>
    public static float GetSwipeSensativityMultiplier()
    {
        switch (swipeSensativity)
        {
            case SwipeSensativity.Low: return LOW_SWIPE_SENSATIVITY;
            case SwipeSensativity.Medium: return MED_SWIPE_SENSATIVITY;
            case SwipeSensativity.High: return HIG_SWIPE_SENSATIVITY;
        }

        Debug.LogError("ALL SWIPE SETTINGS NOT SET UP!");
        return MED_SWIPE_SENSATIVITY;
    }
    public static SwipeSensativity GetSwipeSensativityLevel()
    {
        return swipeSensativity;
    }
    public static void SetSwipeSensativity(SwipeSensativity newSensativity)
    {
        swipeSensativity = newSensativity;
    }

    public static void SetMusicStatus(bool value)
    {
        musicOn = value;
        AudioManager.SetMusicOnOff(value);
    }
    public static bool GetMusicStatus()
    {
        return musicOn;
    }

    public static void SetSFXStatus(bool value)
    {
        sfxOn = value;
        AudioManager.SetSoundEffectsOnoff(value);
    }
    public static bool GetSFXStatus()
    {
        return sfxOn;
    }

    public static void SetVibrateStatus(bool value)
    {
        vibrateOn = value;
    }
    public static bool GetVibrateStatus()
    {
        return vibrateOn;
    }

    public static void SetBatterySaverStatus(bool value)
    {
        batterySaverOn = value;

        if (batterySaverOn)
        {
            // Level 0 is applied with expensive changes; turning the saver off selects level 1
            // without them.
            QualitySettings.SetQualityLevel(0, true);
        }
        else
        {
            QualitySettings.SetQualityLevel(1, false);
        }
    }
    public static bool GetBatterySaverStatus()
    {
        return batterySaverOn;
    }

    public static void ApplyAllSettings()
    {
        SetSwipeSensativity(GetSwipeSensativityLevel());
        SetMusicStatus(GetMusicStatus());
        SetSFXStatus(GetSFXStatus());
        SetVibrateStatus(GetVibrateStatus());
        SetBatterySaverStatus(GetBatterySaverStatus());
    }

    public static void LoadFromSaveChunk(SaveChunk saveChunk)
    {
        // Called before any setter below reaches AudioManager.
        AudioManager.InstanceCheck();

        // temp is shared by all five reads; each setter runs only when GetData returns true for
        // its key.
        int temp = 0;
        if (saveChunk.GetData("swipeSensativity", ref temp))
        {
            // The integer is cast without a range check; see GetSwipeSensativityMultiplier for
            // what an out-of-range value does.
            SetSwipeSensativity((SwipeSensativity)temp);
        }

        if (saveChunk.GetData("musicOn", ref temp))
        {
            // Any positive stored value counts as on, matching the 1 written for true.
            SetMusicStatus(temp > 0);
        }

        if (saveChunk.GetData("sfxOn", ref temp))
        {
            SetSFXStatus(temp > 0);
        }

        if (saveChunk.GetData("vibrateOn", ref temp))
        {
            SetVibrateStatus(temp > 0);
        }

        if (saveChunk.GetData("batterySaverOn", ref temp))
        {
            SetBatterySaverStatus(batterySaverOn = temp > 0);
        }
    }
    public static SaveChunk GetSavableChunk()
    {
        SaveChunk retval = new SaveChunk();
        retval.UpdateData("swipeSensativity", (int)swipeSensativity);
        // bool.GetHashCode gives 1 for true and 0 for false, the values LoadFromSaveChunk tests
        // with > 0.
        retval.UpdateData("musicOn", musicOn.GetHashCode());
        retval.UpdateData("sfxOn", sfxOn.GetHashCode());
        retval.UpdateData("vibrateOn", vibrateOn.GetHashCode());
        retval.UpdateData("batterySaverOn", batterySaverOn.GetHashCode());
        return retval;
    }
}
