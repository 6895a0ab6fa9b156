/*
 * Runs the end-of-run fruit market. A static entry point pauses time, swaps to the fruit preview
 * camera and shows a choice screen with the equipped fruit's stats and payout. The player can sell
 * plainly, with a premium boost paid in premium currency, or with an ad boost after a rewarded ad
 * succeeds. Each selling path ends in Sell, which pays out with the market multiplier and boost,
 * plays money particles, records analytics and achievements, and after four seconds hands off to
 * the challenge update menu or the main menu. Cancel instead restores time, cameras and the health
 * display.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class FruitMarketMenu : MonoBehaviour
{
    /// <summary>
    /// Premium currency spent per premium boost; Update and PremiumBoost compare the player's
    /// balance against it.
    /// </summary>
    public const int PREMIUM_BOOST_COST = 10; 

    /// <summary>
    /// Set in Awake. The static entry point does nothing, and the getters return null, while no
    /// instance is registered.
    /// </summary>
    private static FruitMarketMenu instance;

    public delegate void FruitMarketEntryAction();
    public static event FruitMarketEntryAction OnFruitMarketEntered; 

    [SerializeField] private GameObject choiceMenu;
    [SerializeField] private RectTransform statsFrame;
    [SerializeField] private I2.Loc.Localize fruitTitle;
    [SerializeField] private TextMeshProUGUI fruitSubTitle; 
    [SerializeField] private UI_3DFruitPreviewHandler fruitPreviewer;
    private Camera fruitPreviewCamera;
    private Camera mainCamera; 
    [SerializeField] private TextMeshProUGUI totalTrickPoints;
    [SerializeField] private TextMeshProUGUI trickPointsPayout;
    [SerializeField] private TextMeshProUGUI totalDistance;
    [SerializeField] private TextMeshProUGUI totalDistancePayout;
    [SerializeField] private TextMeshProUGUI scrapCollected;
    [SerializeField] private UnityEngine.UI.Button sellButton;
    [SerializeField] private TextMeshProUGUI sellButtonText;
    [SerializeField] private UnityEngine.UI.Button premiumBoostButton;
    [SerializeField] private TextMeshProUGUI premiumBoostTitle;
    [SerializeField] private TextMeshProUGUI premiumBoostText;
    [SerializeField] private TextMeshProUGUI adBoostTitle;
    [SerializeField] private UnityEngine.UI.Button adBoostButton;
    private Coroutine checkForAdsCo; 
    [SerializeField] private GameObject sellNotification; 
    [SerializeField] private Animator sellAnimator; 
    [SerializeField] private TextMeshProUGUI fruitValueDisplay;
    [SerializeField] private ParticleSystem moneyPS;
    [SerializeField] private UI_PlayerMoneyDisplay moneyDisplay;


    /// <summary>
    /// Overwritten by StartMarketMenu on every visit; it is 1 for a plain visit.
    /// </summary>
    private float marketMultiplier = 1f; 
    /// <summary>
    /// premiumBoost and adBoost are set just before Sell and reset at its end. If both were set,
    /// Sell applies only the premium boost.
    /// </summary>
    private bool premiumBoost = false;
    private float premiumBoostMultiplier = 3f; 
    private bool adBoost = false;
    private float adBoostMultiplier = 2f; 

    public delegate void PremiumBoostAction(); 
    public static event PremiumBoostAction OnPremiumBoosted; 


    private void Awake()
    {
        instance = this;

        this.fruitPreviewCamera = this.GetComponentInChildren<Camera>(true);
        this.mainCamera = Camera.main;

        this.Hide();
    }


    /// <summary>
    /// Handle of the four-second delay started in Sell, kept so Sold can stop it when called
    /// directly.
    /// </summary>
    private Coroutine openSoldAfterDelay; 

    #region UI Methods

    private void Update()
    {
        // Button state and labels are rewritten only when affordability changes, not every frame.
        // With 9 premium the button turns non-interactable and shows the insufficient price;
        // reaching 10 flips it back.
        bool canPremiumBoost = PlayerProfileHandler.GetPlayerProfile_Premium() >= PREMIUM_BOOST_COST;

        if (canPremiumBoost != premiumBoostButton.interactable)
        {
            premiumBoostButton.interactable = canPremiumBoost;

            if (canPremiumBoost == true)
            {
                StringUtilities.ClearTMProColor(premiumBoostTitle);
                premiumBoostText.text = StringUtilities.FormatPremiumOutput(PREMIUM_BOOST_COST);
            }
            else
            {
                StringUtilities.FormatNotInteractable(premiumBoostTitle);
                premiumBoostText.text = StringUtilities.FormatPremiumOutput_Insufficient(PREMIUM_BOOST_COST);
            }
        }

        if (choiceMenu.activeInHierarchy)
        {
            // While the choice screen is active, ad availability is also checked every frame,
            // alongside the CheckForAds coroutine.
            adBoostButton.interactable = AdsHandler.CanShowRewardedAd(); 
        }
    }

    public static void StartMarketMenu()
    {
        StartMarketMenu(1f);
    }
    /// <summary>
    /// The entry event is raised before the multiplier is stored and the menu is shown. With no
    /// instance registered, nothing happens, not even the event.
    /// </summary>
    public static void StartMarketMenu(float bonusMultiplier)
    {
        if (instance)
        {
            if (OnFruitMarketEntered != null)
            {
                OnFruitMarketEntered();
            }

            instance.marketMultiplier = bonusMultiplier;

            instance.StartMenu();
        }
    }

    /// <summary>
    /// This getter and the two below return null when no instance is registered, so callers must
    /// check.
    /// </summary>
    public static RectTransform GetCurrentStatsFrame()
    {
        RectTransform statsFrame = null; 

        if (instance)
        {
            statsFrame = instance.statsFrame; 
        }

        return statsFrame; 
    }

    public static UnityEngine.UI.Button GetCurrentSellButton()
    {
        UnityEngine.UI.Button sellButton = null; 

        if (instance)
        {
            sellButton = instance.sellButton; 
        }

        return sellButton; 
    }

    public static UnityEngine.UI.Button GetCurrentPremiumBoostButton()
    {
        UnityEngine.UI.Button premiumBoostButton = null;

        if (instance)
        {
            premiumBoostButton = instance.premiumBoostButton; 
        }

        return premiumBoostButton; 
    }

    #endregion

    #region Internal Methods

    private void StartMenu()
    {
        // Pause the game
        TimescaleManager.Pause();

        // Move the fruit previewer camera to the front
        fruitPreviewCamera.enabled = true;
        fruitPreviewCamera.transform.SetParent(null);
        // The preview camera is detached from the menu hierarchy and placed at (0, 100, -10) while
        // the main camera is switched off.
        fruitPreviewCamera.transform.position = (Vector3.up * 100f) + (Vector3.back * 10f); 

        // Disable main camera
        mainCamera.enabled = false;

        // Show the market menu
        this.Show();

        // The health display's whole root object is hidden here; ExitMenu reactivates it.
        HealthDisplay.GetCurrentDisplay().transform.root.gameObject.SetActive(false);
    }

    private void ExitMenu()
    {
        // Unpause the timescale
        TimescaleManager.UnPause();

        // Reactivate health display 
        HealthDisplay.GetCurrentDisplay().transform.root.gameObject.SetActive(true);


        // Hide the market menu
        this.Hide();

        // Disable the fruit previewer camera
        fruitPreviewCamera.enabled = false;

        mainCamera.enabled = true;
    }

    private void Show()
    {
        this.choiceMenu.SetActive(true);
        this.UpdateUI();
    }
    /// <summary>
    /// Also hides the sold notification, so a later Show starts from the choice screen alone.
    /// </summary>
    private void Hide()
    {
        this.choiceMenu.SetActive(false);
        this.sellNotification.SetActive(false); 
    }

    public void Sell()
    {
        /// Update the current fruit visual
        Fruit currentFruit = PlayerCharacter.GetEquippedFruit(); 
        if (currentFruit != null)
            UpdateRarityColors(currentFruit.GetDefinition());


        /// Collect the player's money 

        // Get the value of the fruit + any bonuses + boosts
        double baseValueMoney = FruitValueCalculator.GetValueOfCurrentFruit() * marketMultiplier;
        double totalEarnedMoney = baseValueMoney; 

        double boostModifier = 1f; 
        if (premiumBoost == true)
        {
            boostModifier = premiumBoostMultiplier; 

            // Remove premium
            PlayerProfileHandler.ChangePlayerProfile_Premium(-PREMIUM_BOOST_COST);
        }
        else if (adBoost == true)
        {
            boostModifier = adBoostMultiplier; 
        }

        totalEarnedMoney *= boostModifier;

        // Play the visual
        this.moneyPS.gameObject.SetActive(true);
        if (premiumBoost == true || adBoost == true)
        {
            ParticleSystem.MainModule main = moneyPS.main;
            main.duration *= 2f; // Double the length
        }

        double emissionRate = 1f; 
        if (currentFruit != null)
        {
            double fruitValue = currentFruit.GetValue();
            // Particle count scales with how much the sale earns relative to the fruit's own
            // value. Earning 500 on a fruit valued 20 gives 500 / 20 * 10 = 250, which the clamp
            // cuts to 100. With no fruit equipped, the rate stays 1.
            emissionRate = ((totalEarnedMoney / fruitValue) * 10f);
        }
        emissionRate = Mathf.Clamp((float)emissionRate, 1, 100); // Clamp between 1 and 100

        ParticleSystem.EmissionModule em = moneyPS.emission;
        em.rateOverTime = (int)emissionRate;

        // Update the displayed money count
        moneyDisplay.GetText().text = StringUtilities.FormatMoneyOutputWithoutIcon(PlayerProfileHandler.GetPlayerProfile_Money());

        // Collect the player's money AFTER the visual update, so that way the money is collected AFTER the visual has played through 
        this.sellNotification.SetActive(true);
        choiceMenu.SetActive(false);
        // The boost modifier and the market multiplier are passed so the collected money matches
        // totalEarnedMoney.
        PlayerCharacter.SellAndCollectCurrentFruit(boostModifier * marketMultiplier);


        if (currentFruit != null)
        {
            // Tell the profile handler that we need a new fruit
            PlayerProfileHandler.RemovePlayerProfile_Fruit(currentFruit);
        }


        // Update the fruit value displayed
        fruitValueDisplay.text = StringUtilities.FormatMoneyOutput(totalEarnedMoney); 


        /// Analytics 
        
        // Fruit sold stats
        AnalyticsHandler.Market_Sell(PlayerScoreTracker.GetDistanceTravelled(), currentFruit, (int)(PlayerCharacter.GetCharacterHealthInfo().healthPercentage * 100));

        // Game over stats
        AnalyticsHandler.GameOver(PlayerScoreTracker.GetTotalAirTime(), PlayerScoreTracker.GetDistanceWallRidden(),
            PlayerScoreTracker.GetDistanceTravelled(), PlayerProfileHandler.GetPersistantDistanceProfile().GetCurrentCannonLevel(), PlayerScoreTracker.GetScrapCollected());


        // Fire event for market sold
        if (sellAnimator)
        {
            sellAnimator.SetTrigger("Sold");
        }

        // Subscribe to the money particle reaching its target, so we can make our money display show 
        ParticleAttractTimed partRef = moneyPS.GetComponent<ParticleAttractTimed>();
        // UpdateMoney unsubscribes itself, so each Sell adds one handler that fires once.
        partRef.OnParticleReachesDestination += UpdateMoney;

        // Close the market after moneyPS is over
        openSoldAfterDelay = StartCoroutine(OpenSoldAfterDelay(4f));

        // Reset powerups
        premiumBoost = false;
        // Reset after the payout so the next sale starts unboosted.
        adBoost = false; 


        CheckAchievement(totalEarnedMoney);
    }

    private void UpdateMoney()
    {
        this.moneyDisplay.enabled = true;
        this.moneyDisplay.ForceStart();

        ParticleAttractTimed partRef = moneyPS.GetComponent<ParticleAttractTimed>();
        partRef.OnParticleReachesDestination -= UpdateMoney;
    }

    private IEnumerator OpenSoldAfterDelay(float delay)
    {
        yield return new WaitForSecondsRealtime(delay);

        this.Sold();
    }

    /// <summary>
    /// Public so it can be called before the delay ends. It stops the pending delay so the hand-off
    /// cannot run twice, then opens the challenge update menu if one exists in the scene, otherwise
    /// loads the main menu scene.
    /// </summary>
    public void Sold()
    {
        if (openSoldAfterDelay != null)
        {
            StopCoroutine(openSoldAfterDelay); 
        }

        UI_ChallengeUpdateMenu challengeUpdater = GameObject.FindObjectOfType<UI_ChallengeUpdateMenu>();

        if (challengeUpdater != null)
        {
            challengeUpdater.OpenMenu(); 
        }
        else
        {
            SceneHandler.LoadScene("MainMenu");
        }
    }

    /// <summary>
    /// Leaves without selling; the equipped fruit and the boost flags are left as they were.
    /// </summary>
    public void Cancel()
    {
        this.ExitMenu();
    }

    /// <summary>
    /// Returns early when no fruit is equipped, leaving whatever the labels last showed.
    /// </summary>
    private void UpdateUI()
    {
        Fruit currentFruit = PlayerCharacter.GetEquippedFruit();

        if (currentFruit == null)
        {
            return; 
        }

        UpdateRarityColors(currentFruit.GetDefinition()); 


        // 1. Update visual preview
        this.fruitPreviewer.SpawnCharacterPreview(currentFruit.GetDefinition().GetFruitPreviewCharacterPrefab(), this.fruitPreviewCamera);

        // 2. Update fruit title and level
        fruitTitle.SetTerm(currentFruit.GetDefinition().GetNameLocalizationKey());
        fruitSubTitle.text = "<sprite name=\"fruitlevel\">  " + PlayerProfileHandler.GetChallengeProfile().GetProgress(currentFruit.GetDefinition().GetFruitType()).GetCurrentLevel().ToString() +
            "  <sprite name=\"fruitvalue\">" + StringUtilities.FormatMoneyOutputWithoutIcon(currentFruit.GetValue());

        // 3. Calculate the stats to display
        totalDistance.text = StringUtilities.FormatDistanceOutput(PlayerScoreTracker.GetDistanceTravelled());
        totalDistancePayout.text = "+ " + StringUtilities.FormatMoneyOutput(FruitValueCalculator.GetValueOfCurrentFruitDistance());

        totalTrickPoints.text = StringUtilities.FormatTrickPointsOutput(PlayerScoreTracker.GetTrickPoints());
        trickPointsPayout.text = "+ " + StringUtilities.FormatMoneyOutput(FruitValueCalculator.GetValueOfCurrentFruitTrickPoints());

        scrapCollected.text = "+ " + StringUtilities.FormatScrapOutput(PlayerScoreTracker.GetScrapCollected());

        sellButtonText.text = "+ " + StringUtilities.FormatMoneyOutput(FruitValueCalculator.GetValueOfCurrentFruit()); 

        // 4. Ad check
        if (adBoostButton.gameObject.activeSelf && !TutorialHandler.IsInTutorial())
        {
            // Any earlier poll is stopped first, so only one CheckForAds runs at a time.
            if (checkForAdsCo != null)
            {
                StopCoroutine(checkForAdsCo); 
            }

            checkForAdsCo = StartCoroutine(CheckForAds());
        }
    }

    /// <summary>
    /// Polls every half second of real time until a rewarded ad is available or the choice screen
    /// closes. Once an ad is available, the title colour is restored, one offer is logged, and the
    /// loop ends.
    /// </summary>
    private IEnumerator CheckForAds()
    {
        while (choiceMenu.activeInHierarchy)
        {
            bool canPlayAd = AdsHandler.CanShowRewardedAd();

            adBoostButton.interactable = canPlayAd;

            if (canPlayAd == true)
            {
                StringUtilities.ClearTMProColor(adBoostTitle);
                AnalyticsHandler.Market_Boost_Ad_Offer();
                break;
            }
            else
            {
                StringUtilities.FormatNotInteractable(adBoostTitle);
            }

            yield return new WaitForSecondsRealtime(0.5f);
        }
    }

    private void UpdateRarityColors(FruitDefinition fruitDefinition)
    {
        FruitRarity rarity = fruitDefinition.GetFruitRarity();
        // Includes inactive children, so hidden parts of the menu also receive the rarity colours.
        UI_FruitRarityBasedColorChanger[] changers = this.GetComponentsInChildren<UI_FruitRarityBasedColorChanger>(true);

        foreach (UI_FruitRarityBasedColorChanger changer in changers)
        {
            changer.SetColors(rarity);
        }
    }

    /// <summary>
    /// The flag is set before Sell so the 3x multiplier applies and premium is deducted there.
    /// OnPremiumBoosted listeners hear about it before the sale, and analytics are skipped during
    /// the tutorial.
    /// </summary>
    public void PremiumBoost()
    {
        this.premiumBoost = true;

        // This reflects the balance before Sell deducts the cost; Update re-evaluates it on the
        // next frame.
        premiumBoostButton.interactable = PlayerProfileHandler.GetPlayerProfile_Premium() >= PREMIUM_BOOST_COST;

        // Analytics 
        if (!TutorialHandler.IsInTutorial())
        {
            AnalyticsHandler.Market_Boost_Money_Premium(FruitValueRatio());
        }

        if (OnPremiumBoosted != null)
        {
            OnPremiumBoosted(); 
        }

        this.Sell();
    }

    public void AdBoost()
    {
        // Start the ad 
        AdsHandler.ShowRewardedAd(AdCompletedCallback);

        // Analytics
        AnalyticsHandler.Market_Boost_Ad_Start(FruitValueRatio());
    }

    /// <summary>
    /// On success, the 2x ad boost is applied through Sell. On failure, the choice screen is
    /// refreshed, which also restarts ad polling.
    /// </summary>
    private void AdCompletedCallback(bool success)
    {
        if (success == true)
        {
            this.adBoost = true;

            // Analytics
            AnalyticsHandler.Market_Boost_Ad_Complete(FruitValueRatio());

            this.Sell(); 
        }
        else
        {
            this.UpdateUI(); 
        }
    }

    /// <summary>
    /// Market value divided by the fruit's own value, rounded. A fruit worth 200 that fetches 1,000
    /// reports 5.
    /// </summary>
    private int FruitValueRatio()
    {
        double currentFruitValue = PlayerCharacter.GetEquippedFruit().GetValue();
        double marketValue = FruitValueCalculator.GetValueOfCurrentFruit() * marketMultiplier;

        return Mathf.RoundToInt((float)(marketValue / currentFruitValue)); 
    }


    /// <summary>
    /// FirstDollar is unlocked on every sale. OneBillionDollars is unlocked when the boosted total
    /// is at least 1,000,000,000.
    /// </summary>
    private void CheckAchievement(double fruitPriceValue)
    {
        // Reaching the market automatically 
        AchievementHandler.UnlockAchievement(AchievementTypes.FirstDollar);

        // Selling a fruit worth a billion or more
        if(fruitPriceValue >= 1000000000)
        {
            AchievementHandler.UnlockAchievement(AchievementTypes.OneBillionDollars);
        }
    }

    #endregion
}
