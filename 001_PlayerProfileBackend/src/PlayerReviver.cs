/*
 * Offers revives after a game over, either by watching a rewarded ad or by spending premium
 * currency. The game-over event sets up the buttons once, and Update then keeps them in step with
 * the player's balance and ad availability. Every revive path ends in one coroutine that counts
 * down, plays effects and respawns the player just above the last safe position. The counters it
 * keeps set the rising premium price and allow only one ad revive.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class PlayerReviver : MonoBehaviour
{
    /// <summary>
    /// Set in OnEnable, so the last enabled reviver is the one TimesRevived reads.
    /// </summary>
    private static PlayerReviver instance;

    public const int premiumBaseReviveCost = 4;
    private int timesRevived = 0;
    private int timesAdRevived = 0;
    /// <summary>
    /// Makes the ad-offer analytics event fire at most once per enable period; OnDisable resets it.
    /// </summary>
    private bool HasShownAdThisSession = false;

    [SerializeField] private TextMeshProUGUI reviveCounter;


    [SerializeField] private ParticleSystem reviveBuildUpParticlesPrefab;
    [SerializeField] private ParticleSystem reviveSpawnParticlesPrefab;


    [SerializeField] private GameOverMenu menuIfReviveFails;

    [SerializeField] private Button adReviveButton;
    [SerializeField] private TextMeshProUGUI adReviveTitle;

    [SerializeField] private Button premiumReviveButton;
    [SerializeField] private TextMeshProUGUI premiumReviveTitle;
    [SerializeField] private TextMeshProUGUI premiumCostDisplay;
    [SerializeField] private Material glintEffect;

    [SerializeField] private SoundEffect playerReviveSound;

    private void OnEnable()
    {
        instance = this;
        GameOverTracker.OnGameOver += UpdateMenu;
    }

    private void OnDisable()
    {
        GameOverTracker.OnGameOver -= UpdateMenu;
        HasShownAdThisSession = false;
    }

    /// <summary>
    /// Called on game over to set both buttons. Text and tint show whether the player can afford
    /// the premium revive and whether an ad is available.
    /// </summary>
    private void UpdateMenu()
    {
        int reviveCost = GetRevivePremiumCost();
        bool canRevivePremium = PlayerProfileHandler.GetPlayerProfile_Premium() >= reviveCost;

        if(premiumReviveButton)
        {
            premiumReviveButton.interactable = canRevivePremium;

            if(canRevivePremium)
            {
                premiumReviveTitle.text = "REVIVE";
                premiumCostDisplay.text = StringUtilities.FormatPremiumOutput(reviveCost);
            }
            else
            {
                premiumReviveTitle.text = StringUtilities.FormatNotInteractable("REVIVE");
                premiumCostDisplay.text = StringUtilities.FormatPremiumOutput_Insufficient(reviveCost);
            }
        }

        bool canReviveByAd = AdsHandler.CanShowRewardedAd();

        if(adReviveButton)
        {
            adReviveButton.interactable = canReviveByAd;

            if(canReviveByAd)
                adReviveTitle.text = "REVIVE";
            else
                adReviveTitle.text = StringUtilities.FormatNotInteractable("REVIVE");

            // Once one ad revive has succeeded, the ad button stays disabled whatever ads are
            // available.
            if(timesAdRevived > 0)
                adReviveButton.interactable = false;

            if(adReviveButton.IsInteractable() && !HasShownAdThisSession)
            {
                HasShownAdThisSession = true;

                AnalyticsHandler.OnDeath_Revive_Ad_Offer();
            }
        }
    }

    /// <summary>
    /// The premium button is changed only when affordability flips, for example after a purchase.
    /// It then gains the glint material when affordable and loses it when not. The ad button's
    /// state is recomputed every frame.
    /// </summary>
    private void Update()
    {
        if(premiumReviveButton)
        {
            int reviveCost = GetRevivePremiumCost();
            bool canRevivePremium = PlayerProfileHandler.GetPlayerProfile_Premium() >= reviveCost;

            if(!premiumReviveButton.interactable && canRevivePremium)
            {
                premiumReviveButton.interactable = canRevivePremium;

                premiumReviveTitle.text = "REVIVE";
                premiumCostDisplay.text = StringUtilities.FormatPremiumOutput(reviveCost);

                if(glintEffect != null && premiumReviveButton.image.material != glintEffect)
                    premiumReviveButton.image.material = glintEffect;
            }
            else if(premiumReviveButton.interactable && !canRevivePremium)
            {
                premiumReviveButton.interactable = canRevivePremium;

                premiumReviveTitle.text = StringUtilities.FormatNotInteractable("REVIVE");
                premiumCostDisplay.text = StringUtilities.FormatPremiumOutput_Insufficient(reviveCost);

                if(premiumReviveButton.image.material != null)
                    premiumReviveButton.image.material = null;
            }
        }

        if(adReviveButton)
        {
            if(timesAdRevived == 0)
                adReviveButton.interactable = AdsHandler.CanShowRewardedAd();
            else
                adReviveButton.interactable = false;

            if(adReviveButton.IsInteractable() && !HasShownAdThisSession)
            {
                HasShownAdThisSession = true;

                AnalyticsHandler.OnDeath_Revive_Ad_Offer();
            }
        }
    }

    /// <summary>
    /// Starts a revive with no cost or ad check.
    /// </summary>
    public void RevivePlayer()
    {
        StartCoroutine(ReviveRoutine());
    }

    /// <summary>
    /// With no ad available, it goes straight to AdFinished(false), which does nothing.
    /// </summary>
    public void RevivePlayerWithAd()
    {
        if(AdsHandler.CanShowRewardedAd())
        {
            AdsHandler.ShowRewardedAd(AdFinished);

            AnalyticsHandler.OnDeath_Revive_Ad_Start(timesRevived, PlayerScoreTracker.GetDistanceTravelled());
        }
        else
        {
            AdFinished(false);
        }
    }

    private void AdFinished(bool success)
    {
        if(success)
        {
            AnalyticsHandler.OnDeath_Revive_Ad_Complete(timesRevived, PlayerScoreTracker.GetDistanceTravelled());

            // The ad count is raised before the revive runs, so the ad button locks and this
            // revive is not priced as premium.
            timesAdRevived++;
            StartCoroutine(ReviveRoutine());
        }
    }

    public void RevivePlayerWithPremium()
    {
        int reviveCost = GetRevivePremiumCost();
        bool canRevivePremium = PlayerProfileHandler.GetPlayerProfile_Premium() >= reviveCost;

        if(canRevivePremium)
        {
            // The currency is deducted before the revive animation starts.
            PlayerProfileHandler.ChangePlayerProfile_Premium(-1 * reviveCost);

            StartCoroutine(ReviveRoutine());

            AnalyticsHandler.OnDeath_Revive_IAP(timesRevived, PlayerScoreTracker.GetDistanceTravelled());
        }
    }

    /// <summary>
    /// The sequence shows 3, 2, 1 for a second each, then "GO!", spawns the player and cleans up
    /// after one more second, about 4 s in all. timesRevived rises only at the end, so the price
    /// shown during the countdown still uses the old count.
    /// </summary>
    private IEnumerator ReviveRoutine()
    {
        if(menuIfReviveFails)
            menuIfReviveFails.CloseMenu();

        // One unit above the last safe position, so the respawn is lifted off the stored spot.
        Vector3 spawnLocation = PlayerCharacter.GetLastSafePosition() + Vector3.up;

        ParticleSystem reviveBuildUp = Instantiate(reviveBuildUpParticlesPrefab, spawnLocation, reviveBuildUpParticlesPrefab.transform.rotation);
        reviveBuildUp.Play();

        AudioManager.PlaySound(playerReviveSound);

        FollowPlayerCamera.HardSetCameraPosition(spawnLocation);

        reviveCounter.gameObject.SetActive(true);

        for(int i = 3; i > 0; i--)
        {
            reviveCounter.text = i.ToString();
            yield return new WaitForSeconds(1f);
        }
        reviveCounter.text = "GO!";

        reviveBuildUp.Stop();
        ParticleSystem reviveSpawn = Instantiate(reviveSpawnParticlesPrefab, spawnLocation, Quaternion.identity);
        reviveSpawn.Play();

        PlayerCharacter.SpawnCharacterAtPosition(spawnLocation);

        yield return new WaitForSeconds(1f);

        Destroy(reviveSpawn.gameObject);
        Destroy(reviveBuildUp.gameObject);
        reviveCounter.gameObject.SetActive(false);

        timesRevived++;
    }

    private int GetRevivePremiumCost()
    {
        int currentRevivePremiumCost = premiumBaseReviveCost;
        // Revives not paid by ad are priced as premium revives. This includes any started through
        // RevivePlayer.
        int timesPremiumRevived = timesRevived - timesAdRevived;

        //Some 'safety' incase my math is wrong
        if(timesPremiumRevived < 0)
            timesPremiumRevived = 0;

        //Revive costs go up 4,8,16,32,64,128,256
        for(int i = 0; i < timesPremiumRevived; i++)
            currentRevivePremiumCost *= 2;

        // The base cost doubles once per premium revive, 4 × 2^n. For example, 3 revives with 1 by
        // ad gives n = 2, so the next revive costs 16.
        return currentRevivePremiumCost;
    }

    public static int TimesRevived()
    {
        // Returns -1 when no reviver has been enabled, so callers can tell that apart from zero
        // revives.
        int output = -1;

        if(instance != null)
            output = instance.timesRevived;

        return output;
    }
}
