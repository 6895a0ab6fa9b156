/*
 * Describes one challenge as an asset holding a reward type, a reward amount and a title key. It
 * turns these into display text and into a change to the player profile. The virtual description,
 * progress and localization methods are for subclasses to override; the base versions only log an
 * error or return placeholder values. The amount is stored as a double and cast per reward type
 * whenever it is shown or paid.
 */
using UnityEngine;
using I2.Loc;

[System.Serializable]
public class Challenge : ScriptableObject
{
    [SerializeField] private ChallengeRewardTypes rewardType;
    [SerializeField] private string titleLocalizationKey = string.Empty;
    [SerializeField] private double rewardAmount = 10;

    public string GetTitleLocalizationTerm()
    {
        // The term is the stored key under the ChallengeTitles category, so a key of Harvest gives
        // ChallengeTitles/Harvest.
        return "ChallengeTitles/" + titleLocalizationKey;
    }

    public string GetTitleLocalizationKey()
    {
        return titleLocalizationKey;
    }

    public void SetTitleLocalizationKey(string newKey)
    {
        titleLocalizationKey = newKey;
    }

    public ChallengeRewardTypes GetRewardType()
    {
        return rewardType;
    }

    public void SetRewardType(ChallengeRewardTypes challengeRewardType)
    {
        rewardType = challengeRewardType;
    }

    public string GetRewardText()
    {
        switch (rewardType)
        {
            case ChallengeRewardTypes.Money:
                // The cast truncates toward zero, so an amount of 10.7 is shown as 10; Premium and
                // Scrap use the same cast.
                return StringUtilities.FormatMoneyOutput((int)rewardAmount);
            case ChallengeRewardTypes.Premium:
                return StringUtilities.FormatPremiumOutput((int)rewardAmount);
            case ChallengeRewardTypes.Scrap:
                return StringUtilities.FormatScrapOutput((int)rewardAmount);
        }

        // Reached only for a reward type with no case above; the raw amount is still returned so
        // some text is shown.
        Debug.LogError("No formatting set up for " + rewardType.ToString());
        return rewardAmount.ToString();
    }

    public void GivePlayerChallengeReward()
    {
        switch (rewardType)
        {
            case ChallengeRewardTypes.Money:
                // Money is paid as a float while Premium and Scrap are truncated to int, so a
                // fractional amount survives only for Money.
                PlayerProfileHandler.ChangePlayerProfile_Money((float)rewardAmount);
                break;
            case ChallengeRewardTypes.Premium:
                PlayerProfileHandler.ChangePlayerProfile_Premium((int)rewardAmount);
                break;
            case ChallengeRewardTypes.Scrap:
                PlayerProfileHandler.ChangePlayerProfile_Scrap((int)rewardAmount);
                break;
            default:
                Debug.LogError("No reward output set up for " + rewardType.ToString());
                break;
        }
    }

    public double GetRewardAmount()
    {
        return rewardAmount;
    }

    public void SetRewardAmount(double amount)
    {
        rewardAmount = amount;
    }

    public virtual void SetLocalizedDescription(Localize target, LocalizationParamsManager paramsManager)
    {
        Debug.LogError("Localization not set up for this challenge type: " + this.GetType().ToString());
    }

    public virtual string GetDescription()
    {
        return "Don't do anything...";
    }

    public virtual float GetUpdatedProgress(float currentProgress)
    {
        return 0.0f;
    }

    public virtual string GetProgressText(float progress)
    {
        return "X/X";
    }

    public void DestroySelf()
    {
        // Passing true allows destroying an object that is a saved asset, so this deletes the
        // challenge asset itself right away, not just the in-memory instance.
        DestroyImmediate(this, true);
    }
}
