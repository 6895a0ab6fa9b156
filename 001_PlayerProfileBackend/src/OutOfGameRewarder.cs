/*
 * Pays the player an idle reward for time spent away from the app. Leaving (pause, focus loss or
 * quit) saves a leave timestamp through PlayerProfileHandler. Returning (start, resume or focus
 * gain) starts a coroutine that waits for a valid scene, computes the reward from the elapsed
 * seconds and the orchard's average value, then pauses time and shows a panel. The player takes
 * the reward (ThanksPressed, also bound to the Android back button) or watches a rewarded ad to
 * double it (AdBoostPressed, then AdCompletedCallback). The runningRewardCode flag spans this
 * flow: it blocks a second reward run and stops leave times from being saved while a reward is
 * pending.
 */
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class OutOfGameRewarder : MonoBehaviour
{
    #region Fields

    /// <summary>
    /// Seconds of unscaled time that the dog-bonus count-up takes after its half-second delay.
    /// </summary>
    private const float BONUS_LERP_TIME = 1f;

    [SerializeField]
    private RectTransform uiRoot;

    [SerializeField]
    private TextMeshProUGUI earningsText;

    /// <summary>
    /// Grace period in seconds. Absences shorter than this pay nothing, and it is subtracted from
    /// longer ones before the reward is scaled.
    /// </summary>
    private int requiredAmountOfTimeAway = 60;

    [SerializeField]
    private TextMeshProUGUI adBoostButtonTitle;

    [SerializeField]
    private Button adBoostButton, takeButton;

    [SerializeField]
    private GameObject topBar;

    [SerializeField]
    private Image dogImage;

    [SerializeField]
    private Sprite standardDogSprite, goldenDogSprite;

    [SerializeField]
    private Color currencyTextColor, glowingTextColor;

    [SerializeField]
    private AnimationCurve textColorCurve;

    /// <summary>
    /// reward is the amount shown and paid. orchardAverageValue is kept so that RewardRatio can
    /// report the reward relative to it in analytics.
    /// </summary>
    private double reward, orchardAverageValue;

    /// <summary>
    /// Records whether time was already paused when the panel opened, so closing the panel only
    /// unpauses a pause this component made.
    /// </summary>
    private bool wasAlreadyPaused;

    private bool runningRewardCode;

    private Coroutine offerAdCo, rewardPlayer, hideTopBarCo;

    #endregion Fields

    #region MonoBehaviour Methods

    private void Awake()
    {
        SceneManager.activeSceneChanged += SceneManager_activeSceneChanged;
    }

    /// <summary>
    /// While the panel is open, each active-scene change pauses time again.
    /// </summary>
    private void SceneManager_activeSceneChanged(UnityEngine.SceneManagement.Scene arg0, UnityEngine.SceneManagement.Scene arg1)
    {
        if (uiRoot.gameObject.activeSelf)
        {
            TimescaleManager.Pause();
        }
    }

    private void OnApplicationPause(bool pause)
    {
        if (pause)
        {
            UpdateDateTimeOfAppLeave();
        }
        else
        {
            WaitToReward();
        }
    }

    /// <summary>
    /// Focus changes while the on-screen keyboard is visible are ignored, so they neither save a
    /// leave time nor start a reward check.
    /// </summary>
    private void OnApplicationFocus(bool focus)
    {
        if (TouchScreenKeyboard.visible)
        {
            return;
        }

        if (!focus)
        {
            UpdateDateTimeOfAppLeave();
        }
        else
        {
            WaitToReward();
        }
    }

    private void OnApplicationQuit()
    {
        UpdateDateTimeOfAppLeave();
    }

    private void Start()
    {
        WaitToReward();
    }

    #endregion MonoBehaviour Methods

    #region Methods

    private void AutoAcceptOnBackButton()
    {
        if (uiRoot.gameObject.activeInHierarchy)
        {            
            ThanksPressed();
        }
    }

    private void UpdateDateTimeOfAppLeave()
    {
        if (!runningRewardCode)
        {
            PlayerProfileHandler.UpdatePlayerProfile_DateTimeOfAppLeave();
        }
    }

    private void WaitToReward()
    {
        // Pause and focus events can both report the same return. The flag, set at the start of
        // the coroutine, lets only one reward run start.
        if (runningRewardCode)
        {
            return;
        }

        if (rewardPlayer != null)
        {
            StopCoroutine(rewardPlayer);
        }

        rewardPlayer = StartCoroutine(WaitToRewardCoroutine());
    }

    private IEnumerator WaitToRewardCoroutine()
    {
        runningRewardCode = true;

        // runningRewardCode stays true during this wait, so no leave time is saved until the run
        // ends.
        yield return new WaitUntil(SceneHandler.IsValidSceneForOutOfGameRewarder);

        RewardForOutOfGameTime();
    }

    private void RewardForOutOfGameTime()
    {
        // Without a stored leave time there is nothing to measure, so the run ends and the flag is
        // cleared.
        if (string.IsNullOrEmpty(PlayerProfileHandler.GetPlayerProfile_DateTimeOfAppLeave()))
        {
            Debug.LogWarning("Returning because of no saved datetime.");
            runningRewardCode = false;
            return;
        }

        if (PlayerProfileHandler.GetPlayerProfile() != null && !TutorialHandler.IsInTutorial() && PlayerProfileHandler.GetPlayerProfile_Trees() != null)
        {
            float successRate = 0.2f;
            float amountToScale = 0.25f;

            float secondsBetween = (float)DateTimeUtilities.DifferenceBetweenDateTimesInSeconds(PlayerProfileHandler.GetPlayerProfile_DateTimeOfAppLeave(), DateTimeUtilities.GetDateTime());

            // Absences under 60 seconds end the run with no reward. Longer ones lose the first 60
            // seconds, so 90 seconds away counts as 30.
            if(requiredAmountOfTimeAway > secondsBetween)
            {
                runningRewardCode = false;
                return;
            }
            else
            {
                secondsBetween -= requiredAmountOfTimeAway;
            }

            orchardAverageValue = RewardHandler.GetOrchardAverageValue();

            // Reward = 0.2 × elapsed^0.25 × orchard average. For example, 1060 s away leaves 1000
            // s; 1000^0.25 ≈ 5.62, and × 0.2 ≈ 1.12, so the player gets about 1.12 times the
            // orchard average.
            reward = successRate * (Mathf.Pow(secondsBetween, amountToScale)) * orchardAverageValue;

            // A NaN reward is set to 0 and the run ends without showing the panel.
            if (double.IsNaN(reward))
            {
                Debug.LogWarning("Attempted to give player NaN value from out of game rewarder");

                reward = 0;

                runningRewardCode = false;
            }
            else
            {
                Debug.Log("Presenting the player " + (int)reward + " money as an idle reward for " + secondsBetween + "s.");
                ShowRewardUI();
            }
        }
        else
        {
            runningRewardCode = false;
        }
    }

    private void ShowRewardUI()
    {
        // Captured before pausing so that ThanksPressed and AdCompletedCallback restore the
        // earlier pause state.
        wasAlreadyPaused = TimescaleManager.IsPaused();

        if (!wasAlreadyPaused)
        {
            TimescaleManager.Pause();
        }

        earningsText.color = currencyTextColor;

        earningsText.text = StringUtilities.FormatMoneyOutput(reward);

        // The base amount is written first, so when a dog bonus is active the text counts up from
        // it to the boosted amount.
        ApplyDogBonusIfActive();

        OfferAd();

        topBar.SetActive(false);

        uiRoot.gameObject.SetActive(true);

        AndroidBackButtonHandler.AddListener(AutoAcceptOnBackButton);

        PlayerProfileHandler.GetLimitedTimeOfferProfile().TriggerLimitedTimeOffer(LimitedTimeOfferType.StarterPack);
    }

    private void ApplyDogBonusIfActive()
    {
        if (PlayerProfileHandler.GetDogBonusProfile().IsDogBonusActive())
        {
            dogImage.sprite = goldenDogSprite;

            // reward already holds the boosted value after the next line, so taking the reward
            // before the count-up ends still pays the full bonus.
            double valueToIncrease = reward;

            reward = PlayerProfileHandler.GetDogBonusProfile().MultiplyValueWithBonus(reward);

            StartCoroutine(LerpRewardBonus(valueToIncrease, reward));
        }
        else
        {
            dogImage.sprite = standardDogSprite;
        }
    }

    private IEnumerator LerpRewardBonus(double startReward, double finalReward)
    {
        float percentage = 0f;

        // Real-time waits and unscaled delta are used because time is paused while the panel is
        // shown.
        yield return new WaitForSecondsRealtime(0.5f);

        while (percentage < 1)
        {
            double currentReward = MathUtilities.LerpDouble(startReward, finalReward, percentage);

            // percentage grows by unscaled delta over BONUS_LERP_TIME, so the count-up lasts about
            // one second regardless of frame rate.
            percentage += Time.unscaledDeltaTime / BONUS_LERP_TIME;

            string display = StringUtilities.FormatMoneyOutput(currentReward);

            earningsText.text = display;

            earningsText.color = Color.Lerp(currencyTextColor, glowingTextColor, textColorCurve.Evaluate(percentage));

            yield return null;
        }
    }

    private void OfferAd()
    {
        if (offerAdCo != null)
        {
            StopCoroutine(offerAdCo);
        }

        offerAdCo = StartCoroutine(OfferAdCoroutine());
    }

    private void StopOfferingAd()
    {
        if (offerAdCo != null)
        {
            StopCoroutine(offerAdCo);
        }

        StringUtilities.FormatNotInteractable(adBoostButtonTitle);

        adBoostButton.interactable = false;
    }

    /// <summary>
    /// If no rewarded ad is ready, the button is greyed out and the coroutine checks every frame
    /// until one is. It then restores the title colour, enables the button and logs the offer.
    /// </summary>
    private IEnumerator OfferAdCoroutine()
    {
        if (!AdsHandler.CanShowRewardedAd())
        {
            adBoostButton.interactable = false;

            StringUtilities.FormatNotInteractable(adBoostButtonTitle);

            yield return new WaitUntil(() =>
            {
                bool desiredResult = true;

                return AdsHandler.CanShowRewardedAd() == desiredResult;
            });
        }

        if (AdsHandler.CanShowRewardedAd())
        {
            StringUtilities.ClearTMProColor(adBoostButtonTitle);

            adBoostButton.interactable = true;

            AnalyticsHandler.OutOfGameRewarder_Money_Boost_Ad_Offer();
        }
    }

    public void ThanksPressed()
    {
        StopOfferingAd();

        uiRoot.gameObject.SetActive(false);

        if (!wasAlreadyPaused)
        {
            TimescaleManager.UnPause();
        }

        // reward is paid once and then zeroed, so later reads see 0.
        PlayerProfileHandler.ChangePlayerProfile_Money(reward);

        reward = 0d;

        // When TopBar reports it isn't available, the local top bar is shown for 2.5 seconds of
        // real time; a hide timer that is still running is restarted instead of stacking.
        if (!TopBar.IsAvailable())
        {
            topBar.SetActive(true);

            if(hideTopBarCo != null)
            {
                StopCoroutine(hideTopBarCo);
            }

            hideTopBarCo = StartCoroutine(HideTopBarAfterDelay(2.5f));
        }

        CurrencyParticleSystemHandler.PlayMoneyParticle(takeButton.transform.position, TopBar.GetMoneyWorldPosition(), 0.5f, 25f);

        AndroidBackButtonHandler.RemoveListener(AutoAcceptOnBackButton);

        runningRewardCode = false;
    }

    public void AdBoostPressed()
    {
        StopOfferingAd();

        AnalyticsHandler.OutOfGameRewarder_Money_Boost_Ad_Start(RewardRatio());

        AdsHandler.ShowRewardedAd(AdCompletedCallback);
    }

    /// <summary>
    /// On failure the ad is offered again, the panel stays open and runningRewardCode stays true,
    /// so the player can still take the reward or try again.
    /// </summary>
    private void AdCompletedCallback(bool success)
    {
        if (!success)
        {
            OfferAd();
            return;
        }

        if (!wasAlreadyPaused)
        {
            TimescaleManager.UnPause();
        }

        // Doubles the current reward, including any dog bonus already applied; a reward of 150
        // pays 300.
        PlayerProfileHandler.ChangePlayerProfile_Money(reward * 2);

        // Logged before reward is cleared on the next lines, because RewardRatio reads it.
        AnalyticsHandler.OutOfGameRewarder_Money_Boost_Ad_Complete(RewardRatio());

        reward = 0;

        uiRoot.gameObject.SetActive(false);
        

        if (!TopBar.IsAvailable())
        {
            topBar.SetActive(true);

            if (hideTopBarCo != null)
            {
                StopCoroutine(hideTopBarCo);
            }

            hideTopBarCo = StartCoroutine(HideTopBarAfterDelay(2.5f));
        }

        CurrencyParticleSystemHandler.PlayMoneyParticle(adBoostButton.transform.position, TopBar.GetMoneyWorldPosition(), 0.5f, 25f);

        AndroidBackButtonHandler.RemoveListener(AutoAcceptOnBackButton);

        runningRewardCode = false;
    }

    private IEnumerator HideTopBarAfterDelay(float delayInSeconds)
    {
        yield return new WaitForSecondsRealtime(delayInSeconds);

        topBar.SetActive(false);
    }

    /// <summary>
    /// Reward divided by the orchard average, rounded to two decimals: 1.1247 becomes 112.47,
    /// rounds to 112, and gives 1.12. A zero or negative average returns 0 instead of dividing.
    /// </summary>
    private float RewardRatio()
    {
        if (orchardAverageValue > 0)
        {
            float ratio = (float)(reward / orchardAverageValue);

            ratio *= 100f;

            ratio = Mathf.Round(ratio);

            ratio /= 100f;

            return ratio;
        }

        return 0;
    }

    #endregion Methods
}
