/*
 * Runs the meta-game menus against the player profile: the garage of mounts, cannon upgrades, the
 * dog-house reward, idle earnings on return and limited-time offers. Each test builds its menus
 * from bare GameObjects, writes their private fields by name, then presses buttons or calls
 * handlers. It then checks the live profile from PlayerProfileHandler and the saved copy from
 * Saved(), so each change is seen both in memory and on disk. Currency, cost and distance values
 * are read back against expected numbers, which pins down the pricing and reward formulas. The
 * reward and offer tests also check pausing, notification badges and which menu ends up open.
 */
using System;
using System.Collections.Generic;
using I2.Loc;
using PlayerProfileBackend;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>Base of the meta-game tests (J31-J40): the MainMenu scene and the menus its tests share.</summary>
public abstract class MetaTest : EngineTest
{
    protected MetaTest()
    {
        // Every test in this base starts from the MainMenu scene.
        SceneManager.SetInitialScene("MainMenu");
    }

    /// <summary>
    /// A tiny 2x2 sprite is enough to tell the standard and golden dog sprites apart with
    /// Assert.Same.
    /// </summary>
    protected static Sprite NewSprite() => Sprite.Create(new Texture2D(2, 2), new Rect(0, 0, 2, 2), Vector2.zero);

    // The main menu with its first stage (and the new-deals bubble), opened by its own Start.
    protected static GameObject MakeMainMenu()
    {
        MainMenu menu = Make<MainMenu>("Main Menu");
        MenuStageMainMenu stage = New<MenuStageMainMenu>("Main Stage", menu);
        // The stage starts inactive and the menu's own Start opens it; Steps(1) lets that Start
        // run.
        stage.gameObject.SetActive(false);
        GameObject bubble = new GameObject("New Deals");
        Set(stage, "newDealsBubble", bubble);
        Set(menu, "firstStage", stage);
        menu.gameObject.SetActive(true);
        Steps(1);
        // The new-deals bubble is returned so offer tests can check when it appears or hides.
        return bubble;
    }

    // The dog-house menu: digging stage and reward stage, both closed.
    protected static MenuStageDogHouseReward MakeDogHouse()
    {
        // The menu picks its digging or reward stage on opening; both start closed so the tests
        // can see which one it chose.
        DogHouseMenu menu = Make<DogHouseMenu>("Dog House");
        MenuStageDogHouseDigging digging = New<MenuStageDogHouseDigging>("Digging", menu);
        Set(digging, "dogImage", New<Image>("Dog", digging));
        MenuStageDogHouseReward reward = New<MenuStageDogHouseReward>("Reward", menu);
        foreach (string text in new[] { "doubleButtonTitle", "compostValue", "currencySpeechBubbleText" })
            Set(reward, text, New<TextMeshProUGUI>(text, reward));
        foreach (string button in new[] { "doubleButton", "takeButton", "keepButton", "rollButton" })
            Set(reward, button, New<Button>(button, reward));
        Set(reward, "currencyGroup", new GameObject("Currency"));
        Set(reward, "fruitGroup", new GameObject("Fruit"));
        Set(reward, "fruitImage", New<Image>("Fruit Image", reward));
        Set(reward, "dogImage", New<Image>("Dog", reward));
        Set(reward, "textColorCurve", new AnimationCurve());
        // Both stages get their own standard and golden dog sprites, so the test can check which
        // one a stage shows.
        foreach (MenuStage stage in new MenuStage[] { digging, reward })
        {
            Set(stage, "standardDogSprite", NewSprite());
            Set(stage, "goldenDogSprite", NewSprite());
            stage.gameObject.SetActive(false);
        }
        Set(menu, "digging", digging);
        Set(menu, "rewardReady", reward);
        menu.gameObject.SetActive(true);
        return reward;
    }

    protected static OutOfGameRewarder MakeOutOfGameRewarder()
    {
        OutOfGameRewarder rewarder = Make<OutOfGameRewarder>();
        RectTransform panel = New<RectTransform>("Panel", rewarder);
        // The panel starts hidden; the rewarder shows it only when there are earnings to pay.
        panel.gameObject.SetActive(false);
        Set(rewarder, "uiRoot", panel);
        Set(rewarder, "earningsText", New<TextMeshProUGUI>("Earnings", panel));
        Set(rewarder, "adBoostButtonTitle", New<TextMeshProUGUI>("Ad Title", panel));
        Set(rewarder, "adBoostButton", New<Button>("Ad Boost", panel));
        Set(rewarder, "takeButton", New<Button>("Take", panel));
        Set(rewarder, "topBar", new GameObject("Top Bar"));
        Set(rewarder, "dogImage", New<Image>("Dog", panel));
        Set(rewarder, "standardDogSprite", NewSprite());
        Set(rewarder, "goldenDogSprite", NewSprite());
        Set(rewarder, "textColorCurve", new AnimationCurve());
        rewarder.gameObject.SetActive(true);
        return rewarder;
    }

    protected static PremiumStoreButton MakeStoreButton(IAPProductTypes product, Component parent)
    {
        // A null parent leaves the button at the scene root.
        PremiumStoreButton button = Make<PremiumStoreButton>(product.ToString(), parent == null ? null : parent.transform);
        button.gameObject.AddComponent<Button>();
        Set(button, "productType", product);
        Set(button, "nameDisplay", New<Localize>("Name", button));
        Set(button, "priceDisplay", New<TextMeshProUGUI>("Price", button));
        Set(button, "payoutDisplay", New<TextMeshProUGUI>("Payout", button));
        button.gameObject.SetActive(true);
        return button;
    }

    protected static InGameRewarder MakeInGameRewarder(double cycleProgress)
    {
        // The cycle progress is written before the rewarder exists, so the rewarder sees it from
        // its first frame.
        PlayerProfileHandler.SetPlayerProfile_InGameRewardCycleProgress(cycleProgress);
        InGameRewarder rewarder = Make<InGameRewarder>();
        Set(rewarder, "barkNotification", New<Animator>("Bark"));
        rewarder.gameObject.SetActive(true);
        return rewarder;
    }

    protected static void GiveTrees(params string[] treeNames)
    {
        foreach (string tree in treeNames)
            PlayerProfileHandler.GivePlayerProfile_SlotAndTree(FruitTree.CreateInstance(AssetLoader.GetTreeDefinition(tree), DateTimeUtilities.GetDateTime()));
    }
}

public class MetaGameTests : MetaTest
{
    [Fact]
    public void J31_UnlockAndEquipMounts()
    {
        GarageStoreMenu garage = MakeGarage();
        GarageIconNotificationBadge badge = Make<GarageIconNotificationBadge>();
        GameObject badgeRoot = new GameObject("Badge");
        Set(badge, "root", badgeRoot);
        badge.gameObject.SetActive(true);
        Button unlock = (Button)Get(garage, "unlockButton"), right = (Button)Get(garage, "rightButton");

        garage.OpenCarMenu();
        Steps(1);
        // The car list opens on the first mount, the tractor, which is already equipped, and its
        // model is cloned into the preview's spawn point.
        Assert.Equal("MountNames/MN_Tractor", ((Localize)Get(garage, "mountNameDisplay")).Term);
        Assert.True(((Image)Get(garage, "equippedImage")).gameObject.activeSelf);
        Assert.Equal("Tractor(Clone)", ((Transform)Get(Get(garage, "preview"), "mountPreviewSpawnPoint")).GetChild(0).name);
        // With no scrap nothing is affordable, so the garage badge stays hidden.
        Assert.False(badgeRoot.activeSelf);

        right.onClick.Invoke();
        Steps(1);
        Assert.Equal("MountNames/MN_Buggy", ((Localize)Get(garage, "mountNameDisplay")).Term);
        // The buggy's speed fills 0.7 of the bar, shown as the bar's x scale.
        Assert.Equal(new Vector3(0.7f, 1, 1), ((RectTransform)Get(garage, "speedBar")).localScale);
        Assert.True(unlock.gameObject.activeSelf);
        // The unlock button is shown for the locked buggy but greyed out while the player has no
        // scrap.
        Assert.False(unlock.interactable);

        PlayerProfileHandler.ChangePlayerProfile_Scrap(250);
        Steps(1);
        // After one step the 250 scrap is enough to unlock the buggy, so both the button and the
        // badge turn on.
        Assert.True(unlock.interactable);
        Assert.True(badgeRoot.activeSelf);

        // Bought and equipped once: one equip sound.
        int sounds = FMODUnity.RuntimeManager.OneShotCount;
        unlock.onClick.Invoke();
        Steps(1);
        Assert.Equal(sounds + 1, FMODUnity.RuntimeManager.OneShotCount);
        // Unlocking costs 200 of the 250 scrap, leaves 50, and equips the buggy in the same press.
        Assert.Equal(50, PlayerProfileHandler.GetPlayerProfile_Scrap());
        Assert.True(PlayerProfileHandler.GetMountUnlockProfile().IsEquipped(1, MountTypes.Car));
        Assert.True(((Image)Get(garage, "equippedImage")).gameObject.activeSelf);
        // With only 50 scrap left no mount can be afforded, so the badge hides again.
        Assert.False(badgeRoot.activeSelf);
        Assert.Equal(1, Saved().GetMountUnlockProfile().GetEquippedMount(MountTypes.Car).Id);
        Assert.Equal(50, Saved().GetScrap());

        garage.MoveLeft();
        Button equip = (Button)Get(garage, "equipButton");
        Assert.True(equip.gameObject.activeSelf);
        equip.onClick.Invoke();
        // Equipping the owned tractor saves at once, without any step.
        Assert.Equal(0, Saved().GetMountUnlockProfile().GetEquippedMount(MountTypes.Car).Id);

        garage.OpenGliderMenu();
        Assert.Equal("MountNames/MN_CropDuster", ((Localize)Get(garage, "mountNameDisplay")).Term);
        // Gliders keep their own equipped mount, still the first one.
        Assert.Equal(0, PlayerProfileHandler.GetMountUnlockProfile().GetEquippedMount(MountTypes.Glider).Id);
    }

    [Fact]
    public void UnaffordableMountStaysLocked()
    {
        GarageStoreMenu garage = MakeGarage();
        PlayerProfileHandler.ChangePlayerProfile_Scrap(299);
        garage.OpenGliderMenu();
        Steps(1);
        garage.MoveRight();
        garage.MoveRight();
        // Two moves right from the first glider reach the biplane.
        Assert.Equal("MountNames/MN_Biplane", ((Localize)Get(garage, "mountNameDisplay")).Term);

        // Pressed anyway (the button is only greyed out): no scrap taken, nothing unlocked or equipped, no equip sound.
        int sounds = FMODUnity.RuntimeManager.OneShotCount;
        ((Button)Get(garage, "unlockButton")).onClick.Invoke();
        Assert.Equal(sounds, FMODUnity.RuntimeManager.OneShotCount);
        // 299 scrap is not enough for the biplane, so the handler refuses it even when called
        // directly.
        Assert.Equal(299, PlayerProfileHandler.GetPlayerProfile_Scrap());
        Assert.False(PlayerProfileHandler.GetMountUnlockProfile().IsMountUnlocked(1, MountTypes.Glider));
        Assert.Equal(0, PlayerProfileHandler.GetMountUnlockProfile().GetEquippedMount(MountTypes.Glider).Id);
        Assert.False(((Image)Get(garage, "equippedImage")).gameObject.activeSelf);

        // The two kinds keep separate lists.
        PlayerProfileHandler.GetMountUnlockProfile().UnlockMount(1, MountTypes.Glider);
        // Unlocking mount 1 as a glider does not unlock car mount 1.
        Assert.False(PlayerProfileHandler.GetMountUnlockProfile().IsMountUnlocked(1, MountTypes.Car));
    }

    private static GarageStoreMenu MakeGarage()
    {
        // The preview prefab carries its own camera and a spawn point where the chosen mount's
        // model is placed.
        Garage3DPreview previewPrefab = Prefab<Garage3DPreview>("Preview");
        New<Camera>("Preview Camera", previewPrefab);
        Set(previewPrefab, "mountPreviewSpawnPoint", New<Transform>("Spawn", previewPrefab));
        GarageStoreMenu garage = Make<GarageStoreMenu>("Garage");
        Set(garage, "previewPrefab", previewPrefab);
        Set(garage, "mountNameDisplay", New<Localize>("Name", garage));
        Set(garage, "unlockTextDisplay", New<TextMeshProUGUI>("Unlock Text", garage));
        Set(garage, "unlockCostText", New<TextMeshProUGUI>("Unlock Cost", garage));
        Set(garage, "speedBar", New<RectTransform>("Speed", garage));
        Set(garage, "lifeBar", New<RectTransform>("Life", garage));
        foreach (string button in new[] { "leftButton", "rightButton", "unlockButton", "equipButton" })
            Set(garage, button, New<Button>(button, garage));
        Set(garage, "equippedImage", New<Image>("Equipped", garage));
        // The equip sound is counted through FMOD's one-shot counter in the tests above.
        Set(garage, "equipSound", PresentationTests.Sound("event:/J31/Equip"));
        garage.gameObject.SetActive(true);
        return garage;
    }

    [Fact]
    public void J32_UpgradeTheCannon()
    {
        // Sets up the two-step confirmation prompt that the upgrade goes through.
        PromptHandler();
        MenuStageCannon stage = MakeCannonStage();
        Button upgrade = (Button)Get(stage, "upgradeButton");
        TextMeshProUGUI levelText = (TextMeshProUGUI)Get(stage, "levelAndRangeDisplay");
        CannonVisuals visuals = Make<CannonVisuals>("Cannon Visuals");
        New<Animator>("Menu Animator", visuals);
        Transform spawn = New<Transform>("Cannon Spawn", visuals);
        Set(visuals, "cannonSpawnLocation", spawn);
        Set(visuals, "cannonLevelPrefabs", new[] { Prefab<Animator>("Cannon 1").gameObject, Prefab<Animator>("Cannon 2").gameObject });
        visuals.gameObject.SetActive(true);
        CannonIconNotificationBadge badge = Make<CannonIconNotificationBadge>();
        GameObject badgeRoot = new GameObject("Badge");
        Set(badge, "root", badgeRoot);
        badge.gameObject.SetActive(true);
        stage.OpenMenuStage();
        Steps(1);
        // At level 1 with no scrap the upgrade is greyed out and the badge hidden.
        Assert.StartsWith("<sprite name=\"cannonlevel\"> 1 ", levelText.text);
        Assert.False(upgrade.interactable);
        Assert.False(badgeRoot.activeSelf);

        PlayerProfileHandler.ChangePlayerProfile_Scrap(120);
        Steps(1);
        Assert.True(upgrade.interactable);
        Assert.True(badgeRoot.activeSelf);
        upgrade.onClick.Invoke();
        TwoStepSystem prompt = OpenPrompt();
        Assert.Equal("Verifications/CannonUpgrade", ((Localize)Get(prompt, "description")).Term);
        // Pressing upgrade only opens the prompt; nothing is paid or raised until it is confirmed.
        Assert.Equal(1, PlayerProfileHandler.GetPersistantDistanceProfile().GetCurrentCannonLevel());

        prompt.ConfirmButtonPressed();
        Steps(1);
        // The level-2 upgrade costs 100, so 120 scrap leaves 20, and the start distance becomes
        // 100.
        Assert.Equal(20, PlayerProfileHandler.GetPlayerProfile_Scrap());
        Assert.Equal(2, PlayerProfileHandler.GetPersistantDistanceProfile().GetCurrentCannonLevel());
        Assert.Equal(100f, PlayerProfileHandler.GetPersistantDistanceProfile().GetCurrentStartingDistance());
        Assert.Equal(2, Saved().GetPersistantDistanceProfile().GetCurrentCannonLevel());
        // The level-2 cannon model replaces the first one under the spawn point.
        Assert.Equal("Cannon 2(Clone)", spawn.GetChild(0).name);
        Assert.StartsWith("<sprite name=\"cannonlevel\"> 2 ", levelText.text);
        // The 20 scrap left cannot pay the next level, so the button and badge go off again.
        Assert.False(upgrade.interactable);
        Assert.False(badgeRoot.activeSelf);
    }

    [Fact]
    public void CannonCostRulesAndMaxLevel()
    {
        PromptHandler();
        MenuStageCannon stage = MakeCannonStage();
        Button upgrade = (Button)Get(stage, "upgradeButton");
        PersistantDistanceProfile cannon = PlayerProfileHandler.GetPersistantDistanceProfile();
        PlayerProfileHandler.ChangePlayerProfile_Scrap(99);
        stage.OpenMenuStage();
        Steps(1);

        // Not affordable: no prompt, nothing paid.
        upgrade.onClick.Invoke();
        // 99 scrap is one short of the 100 cost, so pressing opens no prompt.
        Assert.Null(OpenPrompt());
        Assert.Equal(1, cannon.GetCurrentCannonLevel());

        // Each level costs more and starts further; at the top the button stays off whatever the scrap.
        Assert.Equal(100, cannon.GetCurrentUpgradeCost());
        cannon.LevelUpCannon();
        // After one level-up the next costs 250 and would start at 250.
        Assert.Equal(250, cannon.GetCurrentUpgradeCost());
        Assert.Equal(250f, cannon.GetNextLevelStartingDistance());
        cannon.LevelUpCannon();
        cannon.LevelUpCannon();
        PlayerProfileHandler.ChangePlayerProfile_Scrap(10000);
        Steps(1);
        Assert.True(cannon.IsMaxLevel());
        // Three level-ups reach the top level; the next-level distance stays at 600 there.
        Assert.Equal(600f, cannon.GetNextLevelStartingDistance());
        Assert.False(upgrade.interactable);
        Assert.Equal("Cannon/MaxLevel", ((Localize)Get(stage, "upgradeButtonText")).Term);
        // At the top level the button shows the max-level term and the cost text is hidden.
        Assert.False(((TextMeshProUGUI)Get(stage, "upgradeCostDisplay")).gameObject.activeSelf);
    }

    private static MenuStageCannon MakeCannonStage()
    {
        MenuStageCannon stage = Make<MenuStageCannon>("Cannon Stage");
        Set(stage, "upgradeButton", New<Button>("Upgrade", stage));
        Set(stage, "upgradeButtonText", New<Localize>("Upgrade Term", stage));
        Set(stage, "upgradeButtonTextDisplay", New<TextMeshProUGUI>("Upgrade Text", stage));
        Set(stage, "upgradeCostDisplay", New<TextMeshProUGUI>("Cost", stage));
        Set(stage, "levelAndRangeDisplay", New<TextMeshProUGUI>("Level", stage));
        return stage;
    }

    [Fact]
    public void J33_ClaimDogHouseReward()
    {
        MakeMainMenu();
        MenuStageDogHouseReward rewardStage = MakeDogHouse();
        // Two trees whose average value is 25 feed the reward size below.
        GiveTrees("Basic Apple Tree", "Banana Tree");
        PlayerProfileHandler.GetDogBonusProfile().ActivateDogBonus();
        // 610 s is inside the reward window, so a reward is ready when the menu opens.
        InGameRewarder rewarder = MakeInGameRewarder(610);
        DogHouseIconNotificationBadge badge = Make<DogHouseIconNotificationBadge>();
        GameObject badgeRoot = new GameObject("Badge");
        Set(badge, "root", badgeRoot);
        badge.gameObject.SetActive(true);
        // The seed makes the first roll a money reward.
        UnityEngine.Random.InitState(3);
        Steps(1);

        UIHandler.OpenMenu_DogHouseMenu();
        Assert.True(rewardStage.IsOpen());
        Assert.False(UIHandler.IsMenuOpen_MainMenu());
        Assert.True(InGameRewarder.IsRewardClaimable());
        Assert.Equal(InGameRewarder.RewardType.Money, InGameRewarder.GetRewardType());
        Assert.True(badgeRoot.activeSelf);
        // The reward stage pauses the game while it is open.
        Assert.True(TimescaleManager.IsPaused());
        Assert.Same(Get(rewardStage, "goldenDogSprite"), ((Image)Get(rewardStage, "dogImage")).sprite);
        // The orchard's average (10 and 40) doubled by the golden dog.
        Assert.Equal(50.0, (double)Get(rewardStage, "reward"));

        rewardStage.TakePressed();
        // After taking the reward the player has 100 money, both live and in the save.
        Assert.Equal(100.0, PlayerProfileHandler.GetPlayerProfile_Money());
        Assert.Equal(100.0, Saved().GetMoney());
        Assert.True(Saved().GetInGameRewardClaimed());
        Assert.False(InGameRewarder.IsRewardClaimable());
        Assert.False(badgeRoot.activeSelf);
        Assert.False(rewardStage.IsOpen());
        Assert.False(TimescaleManager.IsPaused());
        Assert.True(UIHandler.IsMenuOpen_MainMenu());
        // Claiming the reward starts one limited-time offer.
        Assert.Single(PlayerProfileHandler.GetLimitedTimeOfferProfile().GetAvailableOffers());

        // The next cycle offers a reward again.
        PlayerProfileHandler.SetPlayerProfile_InGameRewardCycleProgress(905);
        // Going past 900 s ends the cycle; coming back to 620 s opens a new reward.
        InGameRewarder.CheckProgress();
        PlayerProfileHandler.SetPlayerProfile_InGameRewardCycleProgress(620);
        InGameRewarder.CheckProgress();
        Assert.True(InGameRewarder.IsRewardClaimable());

        // The rolls follow the weights Money 4, Scrap 3, Premium 1, Mystery fruit 2.
        int[] rolls = new int[4];
        for (int i = 0; i < 4000; i++)
        {
            // RollAReward is private and is called by reflection; each roll replaces the current
            // reward type.
            Call(rewarder, "RollAReward");
            rolls[(int)InGameRewarder.GetRewardType()]++;
        }
        // The weights total 10, so 4000 rolls expect 1600, 1200, 400 and 800, each allowed to miss
        // by 100.
        Assert.All(new[] { 4, 3, 1, 2 }, (weight, type) => Assert.InRange(rolls[type], weight * 400 - 100, weight * 400 + 100));
    }

    [Fact]
    public void DogHouseRewardOnlyInsideItsWindow()
    {
        MakeMainMenu();
        MenuStageDogHouseReward rewardStage = MakeDogHouse();
        // 300 s is before the reward window, so the dog is still digging.
        MakeInGameRewarder(300);
        Steps(1);

        // Before 600 s the dog is still digging.
        UIHandler.OpenMenu_DogHouseMenu();
        Assert.False(rewardStage.IsOpen());
        Assert.True(((MenuStage)Get(UIHandler.GetDogHouseMenu(), "digging")).IsOpen());
        Assert.False(InGameRewarder.IsRewardClaimable());

        // Past 900 s the cycle starts again.
        PlayerProfileHandler.SetPlayerProfile_InGameRewardCycleProgress(950);
        InGameRewarder.CheckProgress();
        // Going past 900 s puts the progress back to 0 and leaves no reward.
        Assert.Equal(0.0, PlayerProfileHandler.GetPlayerProfile_InGameRewardCycleProgress());
        Assert.False(InGameRewarder.IsRewardClaimable());

        // A mystery fruit from the next tier goes to the stash when kept; claimed, no second roll in the cycle.
        UIHandler.GetDogHouseMenu().CloseMenu();
        PlayerProfileHandler.SetPlayerProfile_InGameRewardCycleProgress(700);
        UnityEngine.Random.InitState(4);
        UIHandler.OpenMenu_DogHouseMenu();
        Assert.True(rewardStage.IsOpen());
        // With seed 4 the roll is a mystery fruit, shown with a keep button instead of take.
        Assert.Equal(InGameRewarder.RewardType.MysteryFruit, InGameRewarder.GetRewardType());
        Assert.True(((Button)Get(rewardStage, "keepButton")).gameObject.activeSelf);
        Assert.False(((Button)Get(rewardStage, "takeButton")).gameObject.activeSelf);
        Fruit fruit = (Fruit)InGameRewarder.GetReward();
        // The two trees are apple and banana, and the fruit comes from the banana tree.
        Assert.Contains("Banana", fruit.GetDefinition().GetNameLocalizationKey());
        rewardStage.StashPressed();
        // The kept fruit goes into the player's fruit stash and the save.
        Assert.Contains(fruit, PlayerProfileHandler.GetPlayerProfile_Fruit());
        Assert.Single(Saved().GetFruitList());
        InGameRewarder.CheckProgress();
        // Once claimed, checking again in the same cycle gives no second reward.
        Assert.False(InGameRewarder.IsRewardClaimable());
    }

    [Fact]
    public void J34_IdleEarningsOnReturn()
    {
        GiveTrees("Basic Apple Tree", "Banana Tree");
        // The leave time is set 10060 s in the past as a string, the form the profile stores.
        Set(PlayerProfileHandler.GetPlayerProfile(), "m_DateTimeOfAppLeave", DateTime.UtcNow.AddSeconds(-10060).ToString());
        OutOfGameRewarder rewarder = MakeOutOfGameRewarder();
        RectTransform panel = (RectTransform)Get(rewarder, "uiRoot");
        // Two steps let the rewarder start, work out the earnings and show its panel.
        Steps(2);

        // 0.2 x (10000 s)^0.25 x the orchard's average of 25.
        Assert.True(panel.gameObject.activeSelf);
        // 10000^0.25 is 10, and 0.2 x 10 x 25 is 50.
        Assert.InRange((double)Get(rewarder, "reward"), 49.9, 50.1);
        Assert.True(TimescaleManager.IsPaused());
        Assert.Single(PlayerProfileHandler.GetLimitedTimeOfferProfile().GetAvailableOffers());

        rewarder.ThanksPressed();
        Assert.False(panel.gameObject.activeSelf);
        Assert.False(TimescaleManager.IsPaused());
        // After thanks the save holds 100 money.
        Assert.InRange(Saved().GetMoney(), 99.9, 100.1);

        // Leaving saves the time; coming back within a minute pays nothing.
        EngineLoop.ApplicationPause(true);
        // Pausing the app writes the leave time, so it is within a few seconds of now.
        Assert.InRange((DateTime.UtcNow - DateTime.Parse(Saved().GetDateTimeOfAppLeave())).TotalSeconds, 0, 10);
        EngineLoop.ApplicationPause(false);
        Steps(2);
        Assert.False(panel.gameObject.activeSelf);
        // Resuming right away shows no panel and adds no money.
        Assert.InRange(PlayerProfileHandler.GetPlayerProfile_Money(), 99.9, 100.1);
    }

    [Fact]
    public void DogBonusDoublesIdleEarnings()
    {
        PlayerProfileHandler.GetDogBonusProfile().ActivateDogBonus();
        Set(PlayerProfileHandler.GetPlayerProfile(), "m_DateTimeOfAppLeave", DateTime.UtcNow.AddSeconds(-10060).ToString());
        OutOfGameRewarder rewarder = MakeOutOfGameRewarder();
        Steps(2);

        // No trees: the fallback average of 50, then doubled by the dog; doubled again by an ad, which frees the back key.
        Assert.InRange((double)Get(rewarder, "reward"), 199.9, 200.1);
        Assert.Same(Get(rewarder, "goldenDogSprite"), ((Image)Get(rewarder, "dogImage")).sprite);
        // An ads handler must exist for the ad boost to run.
        new GameObject("Ads").AddComponent<AdsHandler>();
        rewarder.AdBoostPressed();
        Steps(3);
        // After the ad boost the save holds 450 money.
        Assert.InRange(Saved().GetMoney(), 449.9, 450.1);
        // The back-key handler is cleared once the panel closes.
        Assert.Null(GetStatic(typeof(AndroidBackButtonHandler), "OnPressed"));
    }

    [Fact]
    public void J35_LimitedTimeOffer()
    {
        GameObject dealsBubble = MakeMainMenu();
        // The purchase handler gives the store button its price and completes the buy.
        new GameObject("IAP").AddComponent<IAPHandler>();
        LimitedTimeOfferUI offers = MakeOfferUI();
        GameObject section = (GameObject)Get(offers, "sectionHeader");
        Assert.False(dealsBubble.activeSelf);
        Assert.False(section.activeSelf);

        PlayerProfileHandler.GetLimitedTimeOfferProfile().TriggerLimitedTimeOffer(LimitedTimeOfferType.StarterPack);
        Assert.True(dealsBubble.activeSelf);
        offers.gameObject.SetActive(false);
        // The offers UI is disabled and enabled again so it lays out the offer triggered after it
        // first opened.
        offers.gameObject.SetActive(true);
        Assert.True(section.activeSelf);
        OfferUIHeader header = offers.GetComponentInChildren<OfferUIHeader>();
        OfferUIContent content = offers.GetComponentInChildren<OfferUIContent>();
        Assert.Equal("Store/StarterPack", ((Localize)Get(header, "headerText")).Term);
        // A fresh offer has just under three days left, shown as "2d".
        Assert.Equal("2d", ((LocalizationParamsManager)Get(content, "timeDisplayParams")).GetParameterValue("TIME"));
        Assert.Contains("160", ((TextMeshProUGUI)Get(content, "currencyGainDisplay")).text);
        Assert.Contains("400", ((TextMeshProUGUI)Get(content, "currencyGainDisplay")).text);
        // The starter pack's price comes through the store button from the purchase handler.
        Assert.Equal("$2.99", ((TextMeshProUGUI)Get(Get(content, "storeButton"), "priceDisplay")).text);

        var offerTimes = (Dictionary<LimitedTimeOfferType, DateTime>)Get(PlayerProfileHandler.GetLimitedTimeOfferProfile(), "offerTimes");
        // Moving the start time to three days ago plus two minutes leaves two minutes on the
        // offer.
        offerTimes[LimitedTimeOfferType.StarterPack] = DateTime.UtcNow.AddDays(-3).AddMinutes(2);
        // Seventy steps give the time display a chance to refresh to the new time.
        Steps(70);
        Assert.Equal("2m", ((LocalizationParamsManager)Get(content, "timeDisplayParams")).GetParameterValue("TIME"));

        // Bought from the offer's own button: claimed, the section and badge go, and the save holds the claim.
        ((PremiumStoreButton)Get(content, "storeButton")).GetComponent<Button>().onClick.Invoke();
        // The purchase is completed by its store id, and two steps let the UI react.
        EasyMobile.InAppPurchasing.CompletePurchaseForTest("Starter Pack");
        Steps(2);
        Assert.True(PlayerProfileHandler.GetLimitedTimeOfferProfile().OfferClaimed(IAPProductTypes.StarterPack));
        Assert.False(section.activeSelf);
        Assert.False(dealsBubble.activeSelf);
        // Buying the offer removes its content from the offers UI.
        Assert.Null(offers.GetComponentInChildren<OfferUIContent>());
        Assert.True(Saved().GetLimitedTimeOfferProfile().OfferClaimed(IAPProductTypes.StarterPack));
    }

    [Fact]
    public void OfferExpiresAfterItsDays()
    {
        new GameObject("IAP").AddComponent<IAPHandler>();
        LimitedTimeOfferProfile profile = PlayerProfileHandler.GetLimitedTimeOfferProfile();
        profile.TriggerLimitedTimeOffer(LimitedTimeOfferType.StarterPack);
        var offerTimes = (Dictionary<LimitedTimeOfferType, DateTime>)Get(profile, "offerTimes");
        // Three days ago plus two minutes leaves about 60 to 120 s on the offer.
        offerTimes[LimitedTimeOfferType.StarterPack] = DateTime.UtcNow.AddDays(-3).AddMinutes(2);

        // A second trigger keeps the first time; the save keeps it too.
        profile.TriggerLimitedTimeOffer(LimitedTimeOfferType.StarterPack);
        LimitedTimeOfferInfo offer = Assert.Single(profile.GetAvailableOffers());
        Assert.InRange(profile.GetTimeLeftOnOffer(offer).TotalSeconds, 60, 120);
        PlayerProfileHandler.SavePlayerProfile();
        LimitedTimeOfferProfile saved = Saved().GetLimitedTimeOfferProfile();
        // The saved copy is read back and keeps the same start time.
        Assert.InRange(saved.GetTimeLeftOnOffer(offer).TotalSeconds, 59, 120);

        offerTimes[LimitedTimeOfferType.StarterPack] = DateTime.UtcNow.AddDays(-3);
        Assert.Empty(profile.GetAvailableOffers());
        // Three days ago ends the offer: it leaves the available list and shows zero time left.
        Assert.Equal(TimeSpan.Zero, profile.GetTimeLeftOnOffer(offer));
    }

    private static LimitedTimeOfferUI MakeOfferUI()
    {
        // The header and content prefabs are cloned by the offers UI for each available offer.
        OfferUIHeader header = Prefab<OfferUIHeader>("Offer Header");
        Set(header, "headerText", New<Localize>("Header Text", header));
        OfferUIContent content = Prefab<OfferUIContent>("Offer Content");
        Set(content, "timeDisplayParams", New<LocalizationParamsManager>("Time", content));
        Set(content, "currencyGainDisplay", New<TextMeshProUGUI>("Gain", content));
        Set(content, "bonusDescription", New<Localize>("Bonus", content));
        // The offer's own store button sells the starter pack.
        Set(content, "storeButton", MakeStoreButton(IAPProductTypes.StarterPack, content));
        LimitedTimeOfferUI offers = Make<LimitedTimeOfferUI>("Offers");
        Set(offers, "sectionHeader", new GameObject("Section"));
        Set(offers, "contentRoot", new GameObject("Content Root"));
        Set(offers, "offerSpawnLocation", New<RectTransform>("Spawn", offers));
        Set(offers, "offerHeaderPrefab", header);
        Set(offers, "offerContentPrefab", content);
        offers.gameObject.SetActive(true);
        return offers;
    }
}
