// Stand-in for Unity's Screen, QualitySettings, SleepTimeout and LayerMask (engine host, not rebuilt).
using System.Collections.Generic;

namespace UnityEngine
{
    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
        public const int SystemSetting = -2;
    }

    public static class Screen
    {
        public static int width { get; set; } = 1080;
        public static int height { get; set; } = 1920;
        public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
        /// <summary>
        /// Always the whole screen here; Unity's safe area can leave out a device's notches and
        /// rounded corners.
        /// </summary>
        public static Rect safeArea => new Rect(0f, 0f, width, height);
        internal static void Reset() { width = 1080; height = 1920; sleepTimeout = SleepTimeout.SystemSetting; QualitySettings.level = 1; }
    }

    public static class QualitySettings
    {
        internal static int level = 1;
        public static int GetQualityLevel() => level;
        /// <summary>
        /// applyExpensiveChanges is ignored here.
        /// </summary>
        public static void SetQualityLevel(int index, bool applyExpensiveChanges) => level = index;
    }

    // The stand-in's layer table: Unity's built-in layers and the project's named layers (its settings file is not shipped).
    [System.Serializable]
    public struct LayerMask
    {
        static readonly Dictionary<string, int> layers = new Dictionary<string, int>
        {
            { "Default", 0 }, { "TransparentFX", 1 }, { "Ignore Raycast", 2 }, { "Water", 4 }, { "UI", 5 },
            { "Ground", 8 }, { "Wall", 9 }, { "Player", 10 }, { "Obstacle", 11 },
        };
        int mask;
        public static implicit operator int(LayerMask m) => m.mask;
        public static implicit operator LayerMask(int i) => new LayerMask { mask = i };
        public static int NameToLayer(string layerName) => layerName != null && layers.TryGetValue(layerName, out int l) ? l : -1;
        public static int GetMask(params string[] layerNames)
        {
            int m = 0;
            foreach (string n in layerNames) { int l = NameToLayer(n); if (l >= 0) m |= 1 << l; }
            return m;
        }
    }
}
