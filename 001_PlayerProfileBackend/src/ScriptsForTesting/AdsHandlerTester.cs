/*
 * Test component that each frame shows whether a rewarded ad is loaded and enables its button only
 * when AdsHandler.CanShowRewardedAd allows, with PlayRewardedAd starting an ad with the serialized
 * callback.
 */
using EasyMobile;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace ScriptsForTesting
{
    public class AdsHandlerTester : MonoBehaviour
    {
        [SerializeField] private TextMeshProUGUI rewardedAdLoadedStatus;

        [SerializeField] Button rewardedAdButton;

        [SerializeField] private AdsHandler.RewardedAdCompleted rewardedAdCompleted;

        float timeSinceLoad;
        bool firstLoad = true;

        private void Update()
        {
            if (firstLoad && AdsHandler.IsRewardedAdReady())
            {
                // Stores the realtime since startup at the first frame an ad was ready, not a load
                // duration; later frames keep showing that value.
                timeSinceLoad = Time.realtimeSinceStartup;
                firstLoad = false;
            }

            if (AdsHandler.IsRewardedAdReady())
            {
                rewardedAdLoadedStatus.text = "Rewarded Ad is loaded! (" + timeSinceLoad + "s)";
            }
            else
            {
                rewardedAdLoadedStatus.text = "Rewarded Ad is not loaded...";
            }

            rewardedAdButton.interactable = AdsHandler.CanShowRewardedAd();
        }

        public void PlayRewardedAd()
        {
            // A null callback leaves the event unchanged, since adding null to a delegate is a
            // no-op.
            AdsHandler.ShowRewardedAd(rewardedAdCompleted);
        }
    }
}
