// Stand-in for the Nice Vibrations library (MoreMountains.NiceVibrations): records each haptic asked for; nothing vibrates.
using UnityEngine;

namespace MoreMountains.NiceVibrations
{
    public enum HapticTypes
    {
        Selection,
        Success,
        Warning,
        Failure,
        LightImpact,
        MediumImpact,
        HeavyImpact,
    }

    public static class MMVibrationManager
    {
        // The stand-in device has haptics; a test may turn this off.
        public static bool DeviceHasHaptics = true;

        // Test readers: the last haptic played and how many were played.
        public static HapticTypes? LastHaptic { get; private set; }
        public static int HapticCount { get; private set; }

        public static void iOSInitializeHaptics()
        {
        }

        public static bool HapticsSupported()
        {
            return DeviceHasHaptics;
        }

        public static void Haptic(HapticTypes type)
        {
            LastHaptic = type;
            HapticCount++;
            Debug.Log("Haptic: " + type);
        }
    }
}
