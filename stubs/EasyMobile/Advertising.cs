// Stand-in for the EasyMobile plugin (advertising): a rewarded ad is ready once the runtime is initialized; shown, it reports completed on the next frame.
// The ads data-privacy consent is stored in PlayerPrefs ("EM_AdsDataPrivacyConsent").
// Test-facing: Advertising.SkipNextRewardedAdForTest (the next shown ad reports skipped instead), Advertising.NoFillForTest
// (no ad loads while it is set), Advertising.DataPrivacyConsent.
using System;
using UnityEngine;
using EasyMobile.Internal;

namespace EasyMobile
{
    public enum RewardedAdNetwork
    {
        IronSource
    }

    public enum ConsentStatus
    {
        Unknown,
        Granted
    }

    public class AdPlacement
    {
        public static readonly AdPlacement Default = new AdPlacement();

        private AdPlacement()
        {
        }
    }

    public static class Advertising
    {
        private const string ConsentKey = "EM_AdsDataPrivacyConsent";
        private const RewardedAdNetwork Network = RewardedAdNetwork.IronSource;

        public static bool SkipNextRewardedAdForTest;
        public static bool NoFillForTest;

        private static bool isShowingAd;

        public static event Action<RewardedAdNetwork, AdPlacement> RewardedAdCompleted;
        public static event Action<RewardedAdNetwork, AdPlacement> RewardedAdSkipped;

        internal static void ResetState()
        {
            SkipNextRewardedAdForTest = false;
            NoFillForTest = false;
            isShowingAd = false;
            RewardedAdCompleted = null;
            RewardedAdSkipped = null;
        }

        public static ConsentStatus DataPrivacyConsent
        {
            get { return PlayerPrefs.GetInt(ConsentKey, 0) == 1 ? ConsentStatus.Granted : ConsentStatus.Unknown; }
        }

        public static void GrantDataPrivacyConsent()
        {
            PlayerPrefs.SetInt(ConsentKey, 1);
            PlayerPrefs.Save();
            Debug.Log("EasyMobile: ads data privacy consent granted");
        }

        /// <summary>Loaded whenever the runtime is initialized, no ad is on screen and a test has not withheld ads.</summary>
        public static bool IsRewardedAdReady()
        {
            return RuntimeManager.IsInitialized() && !isShowingAd && !NoFillForTest;
        }

        public static void LoadRewardedAd()
        {
            Debug.Log("EasyMobile: rewarded ad " + (IsRewardedAdReady() ? "already loaded" : "none available"));
        }

        public static void ShowRewardedAd()
        {
            if (!IsRewardedAdReady())
            {
                Debug.LogWarning("EasyMobile: no rewarded ad is ready to show");
                return;
            }
            isShowingAd = true;
            Debug.Log("EasyMobile: showing rewarded ad");
            RuntimeHelper.RunOnNextFrame(() =>
            {
                isShowingAd = false;
                bool skipped = SkipNextRewardedAdForTest;
                SkipNextRewardedAdForTest = false;
                Debug.Log("EasyMobile: rewarded ad closed, " + (skipped ? "skipped" : "completed"));
                Action<RewardedAdNetwork, AdPlacement> handler = skipped ? RewardedAdSkipped : RewardedAdCompleted;
                if (handler != null)
                {
                    handler(Network, AdPlacement.Default);
                }
            });
        }
    }
}
