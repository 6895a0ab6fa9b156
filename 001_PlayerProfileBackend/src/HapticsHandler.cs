/*
 * Wraps NiceVibrations behind its own enum: Vibrate first honours the player's vibrate setting,
 * then device support, and only then maps each VibrateType onto the matching HapticTypes value.
 */
using UnityEngine;
using MoreMountains.NiceVibrations;

public static class HapticsHandler {
    /// <summary>
    /// Members map by name to HapticTypes in Vibrate; a new member needs its own case there or it
    /// falls to the default branch.
    /// </summary>
    public enum VibrateType { Selection, Success, Warning, Failure, LightImpact, MediumImpact, HeavyImpact }

    /// <summary>
    /// Only runs the library's iOS haptics setup.
    /// </summary>
    public static void InitiliazeHaptics() {
        MMVibrationManager.iOSInitializeHaptics();
    }

    public static bool AreHapticsSupported() {
        return MMVibrationManager.HapticsSupported();
    }

    public static void Vibrate(VibrateType vibrateType) {
        // Not Vibrating when player has disabled vibrate.
        if (!GameSettings.GetVibrateStatus()) {
            return;
        }

        // Not Vibrating when haptics aren't supported
        if (!MMVibrationManager.HapticsSupported()) {
            return;
        }


        switch (vibrateType) {
            case VibrateType.Selection:
                MMVibrationManager.Haptic(HapticTypes.Selection);
                break;

            case VibrateType.Success:
                MMVibrationManager.Haptic(HapticTypes.Success);
                break;

            case VibrateType.Warning:
                MMVibrationManager.Haptic(HapticTypes.Warning);
                break;

            case VibrateType.Failure:
                MMVibrationManager.Haptic(HapticTypes.Failure);
                break;

            case VibrateType.LightImpact:
                MMVibrationManager.Haptic(HapticTypes.LightImpact);
                break;

            case VibrateType.MediumImpact:
                MMVibrationManager.Haptic(HapticTypes.MediumImpact);
                break;

            case VibrateType.HeavyImpact:
                MMVibrationManager.Haptic(HapticTypes.HeavyImpact);
                break;

            // Reached only by a value outside the declared members, such as an integer cast to
            // VibrateType; it logs an error and still gives a plain device vibration.
            default:
                Debug.LogError("Vibrate Type " + vibrateType.ToString() + " Not Supported");
                Handheld.Vibrate();
                break;
        }
    }
}
