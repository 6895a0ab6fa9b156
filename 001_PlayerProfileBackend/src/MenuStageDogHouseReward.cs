/*
 * Shows a reward handed out by InGameRewarder and lets the player claim it. Opening pauses time,
 * reads the reward type and its boxed value, and sets which groups and buttons are visible. If the
 * dog bonus is active, it then replaces the boxed reward with the boosted value and animates the
 * text up to it. Currency rewards are claimed by Take, or by Double after a rewarded ad. A mystery
 * fruit is kept, rolled or composted after a two-step confirm. Each of these claim paths grants
 * through PlayerProfileHandler, calls RewardClaimed and closes the dog house menu, and closing
 * restores the earlier pause state.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class MenuStageDogHouseReward : MenuStage
{
    /// <summary>
    /// Length in seconds of each bonus count-up; the delays before the count-ups are also derived
    /// from it.
    /// </summary>
    private const float BONUS_LERP_TIME = 1f;

    [SerializeField] private TextMeshProUGUI doubleButtonTitle;
    [SerializeField] private Button doubleButton;
    [SerializeField] private Button takeButton;
    [SerializeField] private Button keepButton;
    [SerializeField] private TextMeshProUGUI compostValue;
    [SerializeField] private Button rollButton;
    
    [SerializeField] private GameObject currencyGroup;
    [SerializeField] private TextMeshProUGUI currencySpeechBubbleText;
    
    [SerializeField] private GameObject fruitGroup;
    [SerializeField] private Image fruitImage;

    [SerializeField] private SoundEffect compostSoundEffect;
    [SerializeField] private Image dogImage;
    [SerializeField] private Sprite standardDogSprite;
    [SerializeField] private Sprite goldenDogSprite;
    [SerializeField] private Color currencyTextColor;
    [SerializeField] private Color compostValueTextColor;
    [SerializeField] private Color glowingTextColor;
    [SerializeField] private AnimationCurve textColorCurve;

    /// <summary>
    /// Remembers whether time was already paused when the stage opened, so closing only unpauses
    /// when this stage did the pausing.
    /// </summary>
    private bool wasPausedOnOpen;
    
    private InGameRewarder.RewardType rewardType;
    /// <summary>
    /// Boxed reward whose runtime type follows rewardType: double for Money, int for Scrap and
    /// Premium, Fruit for MysteryFruit. Every cast below depends on this pairing, and the dog bonus
    /// replaces it with the boosted value.
    /// </summary>
    private object reward;
    /// <summary>
    /// Screen position of the compost confirm button, captured when the prompt opens and used as
    /// the start of the money particle once the compost is confirmed.
    /// </summary>
    private Vector2 mulchTwoStepPos;
    
    public override void OpenMenuStage()
    {
        wasPausedOnOpen = TimescaleManager.IsPaused();
        TimescaleManager.Pause();
        
        // Type and value are read first because ConfigureUI and ApplyDogBonusIfActive both depend
        // on them.
        rewardType = InGameRewarder.GetRewardType();
        reward = InGameRewarder.GetReward();
        
        base.OpenMenuStage();
        
        // ConfigureUI writes the unboosted amounts first, and ApplyDogBonusIfActive then animates
        // from those to the boosted ones, so this order matters.
        ConfigureUI();
        ApplyDogBonusIfActive();
    }

    public override void CloseMenuStage()
    {
        // If time was already paused before opening, it is left paused.
        if (!wasPausedOnOpen)
        {
            TimescaleManager.UnPause();
        }
        
        base.CloseMenuStage();
    }

    private void Update()
    {
        // Ad availability can change while the menu is open, so the Double button's state is
        // polled every frame while that button is shown.
        if (doubleButton.gameObject.activeSelf)
        {
            SetDoubleButtonInteractable(AdsHandler.CanShowRewardedAd());
        }
    }

    /// <summary>
    /// Resets text colors that an earlier bonus animation may have left glowing. It then shows the
    /// currency group with Double and Take for Money, Scrap and Premium, or the fruit group with
    /// Keep, Roll and the compost value for MysteryFruit.
    /// </summary>
    private void ConfigureUI()
    {
        currencySpeechBubbleText.color = currencyTextColor;
        compostValue.color = compostValueTextColor;
        
        string rewardDescription = string.Empty;
        
        switch (rewardType)
        {
            case InGameRewarder.RewardType.Money:
                double money = (double) reward;
                rewardDescription += StringUtilities.FormatMoneyOutput(money);
                currencySpeechBubbleText.text = rewardDescription;
                
                currencyGroup.SetActive(true);
                fruitGroup.SetActive(false);
                
                doubleButton.gameObject.SetActive(true);
                // The offer is logged only if an ad can be shown at the moment the menu opens.
                if (AdsHandler.CanShowRewardedAd())
                {
                    AnalyticsHandler.InGameRewarder_Money_Boost_Ad_Offer();
                }
                
                takeButton.gameObject.SetActive(true);
                keepButton.gameObject.SetActive(false);
                rollButton.gameObject.SetActive(false);
                break;
            
            case InGameRewarder.RewardType.Scrap:
                int scrap = (int) reward;
                rewardDescription += StringUtilities.FormatScrapOutput(scrap);
                currencySpeechBubbleText.text = rewardDescription;
                
                currencyGroup.SetActive(true);
                fruitGroup.SetActive(false);
                
                doubleButton.gameObject.SetActive(true);
                if (AdsHandler.CanShowRewardedAd())
                {
                    AnalyticsHandler.InGameRewarder_Scrap_Boost_Ad_Offer();
                }
                
                takeButton.gameObject.SetActive(true);
                keepButton.gameObject.SetActive(false);
                rollButton.gameObject.SetActive(false);
                break;
            
            case InGameRewarder.RewardType.Premium:
                int premium = (int) reward;
                rewardDescription += StringUtilities.FormatPremiumOutput(premium);
                currencySpeechBubbleText.text = rewardDescription;
                
                currencyGroup.SetActive(true);
                fruitGroup.SetActive(false);
                
                doubleButton.gameObject.SetActive(true);
                if (AdsHandler.CanShowRewardedAd())
                {
                    AnalyticsHandler.InGameRewarder_Premium_Boost_Ad_Offer();
                }
                
                takeButton.gameObject.SetActive(true);
                keepButton.gameObject.SetActive(false);
                rollButton.gameObject.SetActive(false);
                break;
            
            case InGameRewarder.RewardType.MysteryFruit:
                Fruit mysteryFruit = (Fruit) reward;
                fruitImage.sprite = mysteryFruit.GetDefinition().GetSprite();

                currencyGroup.SetActive(false);
                fruitGroup.SetActive(true);

                doubleButton.gameObject.SetActive(false);
                takeButton.gameObject.SetActive(false);
                keepButton.gameObject.SetActive(true);
                // This compost value is read before any dog bonus is applied; the fruit count-up
                // later overwrites this text.
                compostValue.text = $"+{StringUtilities.FormatMoneyOutput(mysteryFruit.GetCompostValue())}";
                rollButton.gameObject.SetActive(true);
                break;
        }
    }

    /// <summary>
    /// Sets the golden dog sprite when the bonus is active and replaces reward with
    /// MultiplyValueWithBonus of it. Take, Double, Roll, Stash and compost then use the boosted
    /// value, while the count-up starts from the old value. With the bonus off, only the standard
    /// sprite is set.
    /// </summary>
    private void ApplyDogBonusIfActive()
    {
        if (!PlayerProfileHandler.GetDogBonusProfile().IsDogBonusActive())
        {
            dogImage.sprite = standardDogSprite;
            return;
        }
        
        dogImage.sprite = goldenDogSprite;

        if (rewardType == InGameRewarder.RewardType.Money)
        {
            double oldValue = (double) reward;
            
            reward = PlayerProfileHandler.GetDogBonusProfile().MultiplyValueWithBonus((double) reward);
            
            StartCoroutine(LerpRewardBonus(oldValue, (double) reward));
        }
        else if(rewardType == InGameRewarder.RewardType.Premium || rewardType == InGameRewarder.RewardType.Scrap)
        {
            int oldValue = (int) reward;
            
            reward = PlayerProfileHandler.GetDogBonusProfile().MultiplyValueWithBonus((int) reward);

            StartCoroutine(LerpRewardBonus(oldValue, (int) reward));
        }
        else if (rewardType == InGameRewarder.RewardType.MysteryFruit)
        {
            // The start value is read with GetValue(true), while the bonus is applied to
            // GetValue(false) and written back through SetValue on the fruit.
            double oldValue = ((Fruit)reward).GetValue(true);
            
            Fruit fruit = (Fruit) reward;
            fruit.SetValue(PlayerProfileHandler.GetDogBonusProfile().MultiplyValueWithBonus(fruit.GetValue(false)));
            
            StartCoroutine(LerpRewardBonus(oldValue, fruit));
        }
    }

    /// <summary>
    /// Waits one and a half lerp lengths, then counts the money text from startReward to
    /// finalReward over BONUS_LERP_TIME while fading its color along textColorCurve. Real and
    /// unscaled time are used so the animation does not depend on the pause set in OpenMenuStage.
    /// </summary>
    private IEnumerator LerpRewardBonus(double startReward, double finalReward)
    {
        float percentage = 0f;

        yield return new WaitForSecondsRealtime(BONUS_LERP_TIME + (BONUS_LERP_TIME / 2f));
        
        while (percentage < 1f)
        {
            // Percentage advances before the lerp, so the last frame shown draws the final value.
            percentage += Time.unscaledDeltaTime / BONUS_LERP_TIME;
            double currentReward = MathUtilities.LerpDouble(startReward, finalReward, percentage);

            string display = StringUtilities.FormatMoneyOutput(currentReward);
            currencySpeechBubbleText.text = display;
            
            // Set color of text
            currencySpeechBubbleText.color = Color.Lerp(currencyTextColor, glowingTextColor, textColorCurve.Evaluate(percentage));

            yield return null;
        }
    }
    
    /// <summary>
    /// Same count-up for Scrap and Premium, after a half-length delay, formatting each frame with
    /// the formatter that matches rewardType.
    /// </summary>
    private IEnumerator LerpRewardBonus(int startReward, int finalReward)
    {
        float percentage = 0f;

        yield return new WaitForSecondsRealtime(BONUS_LERP_TIME / 2f);
        
        while (percentage < 1f)
        {
            // The float lerp is truncated, so, for example, going from 10 to 15 at 0.5 shows 12,
            // not 13; the last frame, at 1 or more, shows the final value.
            percentage += Time.unscaledDeltaTime / BONUS_LERP_TIME;
            int currentReward = (int) Mathf.Lerp(startReward, finalReward, percentage);

            string display = "";
            if (rewardType == InGameRewarder.RewardType.Premium)
            {
                display = StringUtilities.FormatPremiumOutput(currentReward);
            } else if (rewardType == InGameRewarder.RewardType.Scrap)
            {
                display = StringUtilities.FormatScrapOutput(currentReward);
            }
            currencySpeechBubbleText.text = display;
            
            // Set color of text
            currencySpeechBubbleText.color = Color.Lerp(currencyTextColor, glowingTextColor, textColorCurve.Evaluate(percentage));

            yield return null;
        }
    }

    /// <summary>
    /// Counts the compost value text from startReward up to the fruit's GetValue(true), which is
    /// read after the half-length delay.
    /// </summary>
    private IEnumerator LerpRewardBonus(double startReward, Fruit finalFruit)
    {
        float percentage = 0f;

        yield return new WaitForSecondsRealtime(BONUS_LERP_TIME / 2f);
        
        double finalValue = finalFruit.GetValue(true);
        
        while (percentage < 1f)
        {
            // Here the lerp runs before percentage advances, so the first frame draws startReward.
            double currentValue = MathUtilities.LerpDouble(startReward, finalValue, percentage);
            percentage += Time.unscaledDeltaTime / BONUS_LERP_TIME;

            string display = $"+{StringUtilities.FormatMoneyOutput(currentValue)}";
            compostValue.text = display;
            
            // Set color of text
            compostValue.color = Color.Lerp(compostValueTextColor, glowingTextColor, textColorCurve.Evaluate(percentage));

            yield return null;
        }
    }

    /// <summary>
    /// Starts a rewarded ad and re-checks availability at once, so the button reflects whether
    /// another ad can be shown while this one runs. The reward itself is granted only in
    /// AdCompletedCallback.
    /// </summary>
    public void DoublePressed()
    {
        AdsHandler.ShowRewardedAd(AdCompletedCallback);
        SetDoubleButtonInteractable(AdsHandler.CanShowRewardedAd());

        switch (rewardType)
        {
            case InGameRewarder.RewardType.Money:
                AnalyticsHandler.InGameRewarder_Money_Boost_Ad_Start();
                break;
            
            case InGameRewarder.RewardType.Scrap:
                AnalyticsHandler.InGameRewarder_Scrap_Boost_Ad_Start();
                break;
            
            case InGameRewarder.RewardType.Premium:
                AnalyticsHandler.InGameRewarder_Premium_Boost_Ad_Start();
                break;
        }
    }
    
    /// <summary>
    /// On success, grants twice the stored reward, including the dog bonus if it was applied; for
    /// example, a stored 150 money pays 300. It then claims the reward and closes. On failure
    /// nothing is granted, the menu stays open with Take still shown, and the Double button is
    /// refreshed.
    /// </summary>
    private void AdCompletedCallback(bool success)
    {
        if (success)
        {
            switch (rewardType)
            {
                case InGameRewarder.RewardType.Money:
                    double money = (double) reward;
                    double doubleMoney = money * 2;
                    PlayerProfileHandler.ChangePlayerProfile_Money(doubleMoney);
                
                    AnalyticsHandler.InGameRewarder_Money_Boost_Ad_Complete();
                    
                    CurrencyParticleSystemHandler.PlayMoneyParticle(doubleButton.transform.position, TopBar.GetMoneyWorldPosition(), 0.5f, 25f);
                    break;
                
                case InGameRewarder.RewardType.Scrap:
                    int scrap = (int) reward;
                    int doubleScrap = scrap * 2;
                    PlayerProfileHandler.ChangePlayerProfile_Scrap(doubleScrap);
                
                    AnalyticsHandler.InGameRewarder_Scrap_Boost_Ad_Complete();
                    
                    CurrencyParticleSystemHandler.PlayScrapParticle(doubleButton.transform.position, TopBar.GetScrapWorldPosition(), 0.5f, 25f);
                    break;
                
                case InGameRewarder.RewardType.Premium:
                    int premium = (int) reward;
                    int doublePremium = premium * 2;
                    PlayerProfileHandler.ChangePlayerProfile_Premium(doublePremium);
                
                    AnalyticsHandler.InGameRewarder_Premium_Boost_Ad_Complete();
                    
                    CurrencyParticleSystemHandler.PlayPremiumParticle(doubleButton.transform.position, TopBar.GetPremiumWorldPosition(), 0.5f, 25f);
                    break;
            }
            
            InGameRewarder.RewardClaimed();
            
            UIHandler.GetDogHouseMenu().CloseMenu();
        }
        else
        {
            SetDoubleButtonInteractable(AdsHandler.CanShowRewardedAd());
        }
    }

    /// <summary>
    /// Keeps the title's look in step with interactable: the normal color when true, the
    /// not-interactable format when false.
    /// </summary>
    private void SetDoubleButtonInteractable(bool value)
    {
        doubleButton.interactable = value;
        
        if (value)
        {
            StringUtilities.ClearTMProColor(doubleButtonTitle);
        }
        else
        {
            StringUtilities.FormatNotInteractable(doubleButtonTitle);
        }
    }

    /// <summary>
    /// Grants the stored reward once, with a particle flying from the Take button to the matching
    /// top-bar counter, then marks it claimed and closes.
    /// </summary>
    public void TakePressed()
    {
        switch (rewardType)
        {
            case InGameRewarder.RewardType.Money:
                double money = (double) reward;
                PlayerProfileHandler.ChangePlayerProfile_Money(money);
                
                CurrencyParticleSystemHandler.PlayMoneyParticle(takeButton.transform.position, TopBar.GetMoneyWorldPosition(), 0.5f, 25f);
                break;
            
            case InGameRewarder.RewardType.Scrap:
                int scrap = (int) reward;
                PlayerProfileHandler.ChangePlayerProfile_Scrap(scrap);

                CurrencyParticleSystemHandler.PlayScrapParticle(takeButton.transform.position, TopBar.GetScrapWorldPosition(), 0.5f, 25f);
                break;
            
            case InGameRewarder.RewardType.Premium:
                int premium = (int) reward;
                PlayerProfileHandler.ChangePlayerProfile_Premium(premium);
                
                CurrencyParticleSystemHandler.PlayPremiumParticle(takeButton.transform.position, TopBar.GetPremiumWorldPosition(), 0.5f, 25f);
                break;
        }

        InGameRewarder.RewardClaimed();
        
        UIHandler.GetDogHouseMenu().CloseMenu();
    }

    /// <summary>
    /// Adds the fruit to the profile and closes the menu before starting the roll with it, then
    /// marks the reward claimed.
    /// </summary>
    public void RollPressed()
    {
        Fruit fruit = (Fruit) reward;
        
        if (reward != null)
        {
            PlayerProfileHandler.GivePlayerProfile_Fruit(fruit);
            UIHandler.GetDogHouseMenu().CloseMenu();
            
            RollStarter.RollFruit(fruit);
            InGameRewarder.RewardClaimed();
        }
    }

    /// <summary>
    /// Adds the fruit to the player's profile without rolling it.
    /// </summary>
    public void StashPressed()
    {
        Fruit fruit = (Fruit) reward;
        
        if (reward != null)
        {
            PlayerProfileHandler.GivePlayerProfile_Fruit(fruit);
            InGameRewarder.RewardClaimed();
            
            UIHandler.GetDogHouseMenu().CloseMenu();
        }
    }

    /// <summary>
    /// Opens a confirmation prompt showing the fruit's name and compost value; nothing is granted
    /// until CompostConfirmCallback runs.
    /// </summary>
    public void CompostPressed()
    {
        Fruit fruit = (Fruit) reward;

        if (reward != null)
        {
            string fruitName = StringUtilities.OutputHighlightedString(fruit.GetFruitName());
            TwoStepSystem twoStep = TwoStepSystemHandler.OpenTwoStepPrompt_Purchase(
                "Verifications/MulchCheck",
                new string[] { fruitName },
                "Verifications/MulchConfirmButton",
                $"+ {StringUtilities.FormatMoneyOutput(fruit.GetCompostValue())}",
                CompostConfirmCallback);

            mulchTwoStepPos = twoStep.GetConfirmButtonPosition();
        }
    }
    
    /// <summary>
    /// Runs after the prompt is confirmed: plays the sound, adds the fruit's compost value as
    /// money, claims the reward and closes. It then sends the money particle from the saved
    /// confirm-button position.
    /// </summary>
    private void CompostConfirmCallback() 
    {
        Fruit fruit = (Fruit) reward;
        
        if (reward != null)
        {
            AudioManager.PlaySound(compostSoundEffect);
            
            PlayerProfileHandler.ChangePlayerProfile_Money(fruit.GetCompostValue());
            InGameRewarder.RewardClaimed();
            
            UIHandler.GetDogHouseMenu().CloseMenu();
        } 
        
        CurrencyParticleSystemHandler.PlayMoneyParticle(mulchTwoStepPos, TopBar.GetMoneyWorldPosition(), 0.5f, 25f);
    }
}
