// Stand-in for the EasyMobile plugin (runtime manager): initialises the modules and delivers the plugin's callbacks on a later frame.
// Test-facing: RuntimeManager.ResetForTest() clears every static of the EasyMobile stand-in (sign-in, open dialogs and
// alerts, test settings, achievements and scores, pending callbacks); saved-game files and PlayerPrefs are left alone.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace EasyMobile
{
    public static class RuntimeManager
    {
        private static bool isInitialized;

        public static void Init()
        {
            if (isInitialized)
            {
                return;
            }
            isInitialized = true;
            Internal.RuntimeHelper.EnsureRunner();
            Debug.Log("EasyMobile: runtime initialized");
        }

        public static bool IsInitialized()
        {
            return isInitialized;
        }

        public static void ResetForTest()
        {
            isInitialized = false;
            Internal.RuntimeHelper.Clear();
            GameServices.ResetState();
            InAppPurchasing.ResetState();
            Advertising.ResetState();
            Privacy.RegionStatusForTest = EEARegionStatus.NotInEEA;
            ConsentDialog.Current = null;
            NativeUI.ResetState();
        }
    }
}

namespace EasyMobile.Internal
{
    /// <summary>
    /// Hidden object whose Update runs the callbacks queued by the modules, so they arrive on a later frame as the
    /// plugin's asynchronous calls do. A callback queued while the queue is being run waits for the next frame.
    /// </summary>
    public class RuntimeHelper : MonoBehaviour
    {
        private static RuntimeHelper runner;
        private static List<Action> pending = new List<Action>();

        internal static void EnsureRunner()
        {
            if (runner == null)
            {
                GameObject go = new GameObject("EasyMobile RuntimeHelper");
                DontDestroyOnLoad(go);
                runner = go.AddComponent<RuntimeHelper>();
            }
        }

        internal static void RunOnNextFrame(Action action)
        {
            EnsureRunner();
            pending.Add(action);
        }

        internal static void Clear()
        {
            pending.Clear();
        }

        private void Update()
        {
            if (runner != this || pending.Count == 0)
            {
                return;
            }
            List<Action> toRun = pending;
            pending = new List<Action>();
            foreach (Action action in toRun)
            {
                action();
            }
        }
    }
}
