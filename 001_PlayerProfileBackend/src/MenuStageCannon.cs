/*
 * A menu stage for upgrading the cannon. Each frame, Update sets the upgrade button's state, label
 * term and cost text from the persistent distance profile and the player's scrap. Clicking the
 * button opens a two-step purchase prompt that shows the next level's range. Only the prompt's
 * confirm callback spends scrap, levels up the cannon, saves the profile, and triggers analytics,
 * sound and an achievement. Opening the stage enters the cannon visuals and refreshes the level
 * and range line; closing it exits them.
 */
using I2.Loc;
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class MenuStageCannon : MenuStage
{
    #region Serialized Fields
    [SerializeField]
    private Button upgradeButton;
    [SerializeField]
    private Localize upgradeButtonText;

    [SerializeField]
    private TextMeshProUGUI upgradeButtonTextDisplay;
    [SerializeField]
    private TextMeshProUGUI upgradeCostDisplay;
    [SerializeField]
    private TextMeshProUGUI levelAndRangeDisplay;

    [SerializeField]
    private SoundEffect cannonUpgradeSound;
    #endregion

    //Init
    private void Start()
    {
        upgradeButton.onClick.AddListener(UpgradeButtonClicked);
    }

    /// <summary>
    /// Monitors if the player has enough funds to perform an upgrade or is maxed
    /// </summary>
    void Update()
    {
        // Max level is checked first, so the button stays disabled with the max-level term even
        // when the player has enough scrap.
        if (PlayerProfileHandler.GetPersistantDistanceProfile().IsMaxLevel())
        {
            upgradeButton.interactable = false;
            StringUtilities.FormatNotInteractable(upgradeButtonTextDisplay);
            upgradeButtonText.SetTerm("Cannon/MaxLevel");
            upgradeCostDisplay.gameObject.SetActive(false);
        }
        else if (PlayerProfileHandler.GetPlayerProfile_Scrap() >= PlayerProfileHandler.GetPersistantDistanceProfile().GetCurrentUpgradeCost())
        {
            upgradeButton.interactable = true;
            StringUtilities.ClearTMProColor(upgradeButtonTextDisplay);
            upgradeButtonText.SetTerm("Cannon/UpgradeButton");
            upgradeCostDisplay.gameObject.SetActive(true);
            upgradeCostDisplay.text = StringUtilities.FormatScrapOutput(PlayerProfileHandler.GetPersistantDistanceProfile().GetCurrentUpgradeCost());
        }
        else
        {
            // When scrap is below the cost, the button is disabled but the cost is still shown,
            // formatted as insufficient.
            upgradeButton.interactable = false;
            StringUtilities.FormatNotInteractable(upgradeButtonTextDisplay);
            upgradeButtonText.SetTerm("Cannon/UpgradeButton");
            upgradeCostDisplay.gameObject.SetActive(true);
            upgradeCostDisplay.text = StringUtilities.FormatScrapOutput_Insufficient(PlayerProfileHandler.GetPersistantDistanceProfile().GetCurrentUpgradeCost());
        }

    }

    public override void OpenMenuStage()
    {
        base.OpenMenuStage();
        CannonVisuals.EnterCannonMenu();
        UpdateData();
    }

    public override void CloseMenuStage()
    {
        CannonVisuals.ExitCannonMenu();
        base.CloseMenuStage();
    }

    #region Specific Methods

    void UpgradeButtonClicked()
    {
        // Affordability is checked again on click, so the prompt opens only when scrap covers the
        // cost at that moment.
        if (PlayerProfileHandler.GetPlayerProfile_Scrap() >= PlayerProfileHandler.GetPersistantDistanceProfile().GetCurrentUpgradeCost())
        {
            // Two newlines, the range icon and the next level's starting distance (truncated to
            // int) form the single argument passed into the prompt text.
            String rangeLine = Environment.NewLine + Environment.NewLine + "<sprite name=\"cannonrange\"> " + StringUtilities.FormatDistanceOutput((int)PlayerProfileHandler.GetPersistantDistanceProfile().GetNextLevelStartingDistance());
            TwoStepSystemHandler.OpenTwoStepPrompt_Purchase("Verifications/CannonUpgrade", new string[] { rangeLine }, "Verifications/CannonUpgradeButton", StringUtilities.FormatScrapOutput(PlayerProfileHandler.GetPersistantDistanceProfile().GetCurrentUpgradeCost()), UpgradeConfirmCallback, null);
        }
    }

    /// <summary>
    /// Runs only on confirmation. The cost is read before LevelUpCannon, so the scrap deducted is
    /// the current level's price, and the profile is saved before analytics reports the new level.
    /// </summary>
    void UpgradeConfirmCallback()
    {
        PlayerProfileHandler.ChangePlayerProfile_Scrap(-PlayerProfileHandler.GetPersistantDistanceProfile().GetCurrentUpgradeCost());
        PlayerProfileHandler.GetPersistantDistanceProfile().LevelUpCannon();
        PlayerProfileHandler.SavePlayerProfile();

        AnalyticsHandler.Cannon_LevelUp(PlayerProfileHandler.GetPersistantDistanceProfile().GetCurrentCannonLevel(), PlayerProfileHandler.GetPlayerProfile_TreeStoreTier());
        AudioManager.PlaySound(cannonUpgradeSound);

        UpdateData();

        //Raise Achivement: Upgraded the Cannon
        AchievementHandler.UnlockAchievement(AchievementTypes.UpgradeCannon);
    }

    void UpdateData()
    {
        // Builds the level icon and number, then the range icon and the current starting distance
        // truncated to int.
        levelAndRangeDisplay.text =
            "<sprite name=\"cannonlevel\"> " + PlayerProfileHandler.GetPersistantDistanceProfile().GetCurrentCannonLevel()+
            "    <sprite name=\"cannonrange\"> " + StringUtilities.FormatDistanceOutput((int)(PlayerProfileHandler.GetPersistantDistanceProfile().GetCurrentStartingDistance()));
    }
    #endregion
}
