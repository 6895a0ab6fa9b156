using I2.Loc;
using PlayerProfileBackend;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Xunit;

// J25–J27: riding a mount, selling at the market, game over (sell or revive).
public class RunOutcomeTests : RunOutcomeTest
{
    // The run's track from the shipped chunks; each basic chunk's car and glider spawners spawn the equipped mounts.
    static T TrackMount<T>() where T : MountBase
    {
        new GameObject("Level Generator").AddComponent<LevelGenerator>();
        Player();
        Steps(60); // the track loads with time paused
        return Object.FindObjectOfType<T>();
    }

    [Fact]
    public void J25_RideMount()
    {
        Equip("Red Apple", 100);
        var cart = TrackMount<LandMount>();
        var ball = Object.FindObjectOfType<RollingMovement>();
        Assert.Equal("Tractor(Clone)", cart.name);
        Assert.NotNull(cart.GetComponentInParent<MountSpawner>());

        Call(cart, "OnTriggerEnter", ball.GetComponent<Collider>());
        Assert.Null(cart.transform.parent); // leaves the chunk once ridden
        Assert.Same(cart, Get(ball, "currentMount"));
        Assert.Equal(1, PlayerScoreTracker.GetMountsEntered());
        Steps(10); // on the track, the cart drives the fruit along its forward
        Assert.True(Vector3.Dot(cart.GetComponent<Rigidbody>().velocity, cart.transform.forward) > 1f);

        Steps(290); // 10 s of fuel, shown on the fuel wheel
        Assert.InRange(cart.fuelPercentage, 0.4f, 0.6f);
        Assert.Equal(cart.fuelPercentage, ((Image)Get(Object.FindObjectOfType<FillBarDisplay>(), "fillImage")).fillAmount, 2);
        Steps(310); // fuel runs out: the cart breaks and drops the fruit
        Assert.True(cart == null);
        Assert.Null(Get(ball, "currentMount"));
        Assert.NotNull(GameObject.Find("Mount Break(Clone)"));

        // The next cart, fuelled, breaks on a wall just ahead.
        cart = Object.FindObjectOfType<LandMount>();
        Call(cart, "OnTriggerEnter", ball.GetComponent<Collider>());
        Solid("Wall", cart.transform.position + new Vector3(0, 0, 10000.3f), 10000f);
        Steps(30); // slow motion from the first break still holds
        Assert.True(cart == null);
        Assert.Null(Get(ball, "currentMount"));
        // Boarded and dropped in the air, the fruit's air loop plays again.
        Steps(2);
        Assert.Contains(FMODUnity.RuntimeManager.GetLiveInstances(), i =>
        {
            i.getPlaybackState(out FMOD.Studio.PLAYBACK_STATE state);
            return i.Path == "event:/Fruit/In Air" && state == FMOD.Studio.PLAYBACK_STATE.PLAYING;
        });
    }

    // A bailed-out glider is thrown aside, not broken, can't be boarded again and goes after 3 s.
    [Fact]
    public void GliderBailOut()
    {
        Equip("Red Apple", 100);
        var glider = TrackMount<GlidingMount>();
        var ball = Object.FindObjectOfType<RollingMovement>();
        Call(glider, "OnTriggerEnter", ball.GetComponent<Collider>());
        Steps(10);

        ball.PlayerActionHold();
        ball.PlayerActionRelease();
        Assert.Null(Get(ball, "currentMount"));
        Assert.Null(GameObject.Find("Mount Break(Clone)"));
        Call(glider, "OnTriggerEnter", ball.GetComponent<Collider>());
        Assert.Null(Get(ball, "currentMount"));
        Assert.Equal(1, PlayerScoreTracker.GetMountsEntered());
        Steps(200);
        Assert.True(glider == null);
    }

    [Fact]
    public void J26_SellAtMarket()
    {
        var fruit = Equip("Red Apple", 100);
        new GameObject("Level Generator").AddComponent<LevelGenerator>();
        Player(); // at 40 m
        Steps(14); // the track loads: its market chunk (110-140 m) spawns its gate at 115 m, with the exit at 135 m
        var tracker = RunScore(distance: 905, scrap: 7, mounts: 0);
        Set(tracker, "trickPoints", 1000f);
        var menu = Market();
        var challenges = ChallengeMenu(out _, out _);
        var entry = Object.FindObjectOfType<MarketEntryPoint>();
        var ball = Object.FindObjectOfType<RollingMovement>().GetComponent<Collider>();
        double money = PlayerProfileHandler.GetPlayerProfile_Money();
        int premium = PlayerProfileHandler.GetPlayerProfile_Premium();

        ball.transform.position = entry.transform.position;
        Call(entry, "OnTriggerEnter", ball);
        Assert.True(((GameObject)Get(menu, "choiceMenu")).activeSelf);
        Assert.True(TimescaleManager.IsPaused());
        Assert.Equal(new Vector3(0, 2, 135), ball.transform.position);
        Steps(1);
        // 95 m on to the exit (1000 m in all): 100 + 100 × 1000 × 0.001 + 100 × 1000 × 0.0001 = 210, doubled by the market, tripled by the premium boost.
        menu.PremiumBoost();
        Assert.Equal(StringUtilities.FormatMoneyOutput(1260), ((TextMeshProUGUI)Get(menu, "fruitValueDisplay")).text);
        Assert.Equal(money + 1260, PlayerProfileHandler.GetPlayerProfile_Money(), 3);
        Assert.Equal(premium - FruitMarketMenu.PREMIUM_BOOST_COST, PlayerProfileHandler.GetPlayerProfile_Premium());
        Assert.Equal(7, PlayerProfileHandler.GetPlayerProfile_Scrap());
        Assert.DoesNotContain(fruit, PlayerProfileHandler.GetPlayerProfile_Fruit());
        Assert.Equal(money + 1260, Saved().GetMoney(), 3);

        Steps(250); // the sale plays for 4 s, then the challenge update opens
        Assert.True(challenges.IsOpen());
    }

    // Without enough premium the boost button is off; a failed ad keeps the menu, a watched ad doubles the sale.
    [Fact]
    public void MarketBoostRules()
    {
        Equip("Red Apple", 100);
        Player();
        RunScore(distance: 0, scrap: 0, mounts: 0);
        PlayerProfileHandler.ChangePlayerProfile_Premium(5 - PlayerProfileHandler.GetPlayerProfile_Premium());
        var menu = Market();
        new GameObject("Ads").AddComponent<AdsHandler>();
        FruitMarketMenu.StartMarketMenu();
        Steps(2);
        Assert.False(FruitMarketMenu.GetCurrentPremiumBoostButton().interactable);
        Assert.True(((Button)Get(menu, "adBoostButton")).interactable);
        double money = PlayerProfileHandler.GetPlayerProfile_Money();

        Call(menu, "AdCompletedCallback", false);
        Assert.Equal(money, PlayerProfileHandler.GetPlayerProfile_Money());
        Assert.True(((GameObject)Get(menu, "choiceMenu")).activeSelf);
        menu.AdBoost();
        Steps(5);
        Assert.Equal(money + 200, PlayerProfileHandler.GetPlayerProfile_Money(), 3);
        Assert.Equal(5, PlayerProfileHandler.GetPlayerProfile_Premium());
    }

    // The run scene at game over: the player, the game-over menu and the reviver.
    static PlayerReviver GameOverScene(out GameOverMenu gameOver)
    {
        Player();
        gameOver = Make<GameOverMenu>();
        Set(gameOver, "objectToShowOnGameOver", New<Transform>("Game Over Panel", gameOver.transform).gameObject);
        Set(gameOver, "mulchPayoutText", New<TextMeshProUGUI>("Payout", gameOver.transform));
        gameOver.gameObject.SetActive(true);
        var reviver = Make<PlayerReviver>();
        Set(reviver, "menuIfReviveFails", gameOver);
        Set(reviver, "reviveCounter", Make<TextMeshProUGUI>("Counter", reviver.transform));
        Set(reviver, "reviveBuildUpParticlesPrefab", Prefab<ParticleSystem>("Build Up"));
        Set(reviver, "reviveSpawnParticlesPrefab", Prefab<ParticleSystem>("Spawn"));
        foreach (string kind in new[] { "premium", "ad" })
        {
            var button = New<Button>(kind, reviver.transform);
            button.targetGraphic = button.gameObject.AddComponent<Image>();
            Set(reviver, kind + "ReviveButton", button);
            Set(reviver, kind + "ReviveTitle", New<TextMeshProUGUI>(kind + " title", reviver.transform));
        }
        Set(reviver, "premiumCostDisplay", New<TextMeshProUGUI>("Cost", reviver.transform));
        reviver.gameObject.SetActive(true);
        Steps(1);
        return reviver;
    }

    static void Die()
    {
        PlayerCharacter.KillCharacter();
        Steps(70); // the menu opens after 1 s
    }

    [Fact]
    public void J27_GameOverSellOrRevive()
    {
        var fruit = Equip("Red Apple", 100);
        var reviver = GameOverScene(out GameOverMenu gameOver);
        var panel = (GameObject)Get(gameOver, "objectToShowOnGameOver");
        var challenges = ChallengeMenu(out _, out _);
        RunScore(distance: 2000, scrap: 3, mounts: 0);
        int premium = PlayerProfileHandler.GetPlayerProfile_Premium();

        Die();
        Assert.True(PlayerCharacter.IsPlayerDead());
        Assert.True(panel.activeSelf);
        Assert.DoesNotContain(fruit, PlayerProfileHandler.GetPlayerProfile_Fruit());
        reviver.RevivePlayerWithPremium();
        Assert.Equal(premium - 4, PlayerProfileHandler.GetPlayerProfile_Premium());
        Assert.False(panel.activeSelf);
        Steps(270); // 3, 2, 1, GO!
        Assert.False(PlayerCharacter.IsPlayerDead());
        Assert.Equal(new Vector3(0, 3, 40), PlayerCharacter.GetPlayerPosition());
        Assert.Equal(1, PlayerReviver.TimesRevived());

        Die();
        double money = PlayerProfileHandler.GetPlayerProfile_Money();
        gameOver.Sell(); // a dead fruit sells for the mulch price: 100 × 0.0005 + 100 × 2000 × 0.0005
        Assert.Equal(money + 100, PlayerProfileHandler.GetPlayerProfile_Money());
        Assert.Equal(3, PlayerProfileHandler.GetPlayerProfile_Scrap());
        Assert.False(panel.activeSelf);
        Assert.True(challenges.IsOpen());
    }

    // Each premium revive doubles the cost; short of premium nothing happens; one ad revive, which does not raise the cost.
    [Fact]
    public void ReviveRules()
    {
        Equip("Red Apple", 100);
        new GameObject("Ads").AddComponent<AdsHandler>();
        var reviver = GameOverScene(out _);
        PlayerProfileHandler.ChangePlayerProfile_Premium(11 - PlayerProfileHandler.GetPlayerProfile_Premium());
        var premiumButton = (Button)Get(reviver, "premiumReviveButton");
        var adButton = (Button)Get(reviver, "adReviveButton");

        Die();
        reviver.RevivePlayerWithPremium();
        Steps(270);
        Assert.Equal(7, PlayerProfileHandler.GetPlayerProfile_Premium());

        Die();
        Assert.False(premiumButton.interactable); // 8 now
        reviver.RevivePlayerWithPremium();
        Steps(270);
        Assert.True(PlayerCharacter.IsPlayerDead());
        Assert.Equal(7, PlayerProfileHandler.GetPlayerProfile_Premium());

        Assert.True(adButton.interactable);
        reviver.RevivePlayerWithAd();
        Steps(270);
        Assert.False(PlayerCharacter.IsPlayerDead());
        Assert.Equal(2, PlayerReviver.TimesRevived());

        Die();
        Assert.False(adButton.interactable);
        PlayerProfileHandler.ChangePlayerProfile_Premium(1);
        Steps(1);
        Assert.True(premiumButton.interactable); // still 8 after the ad revive
    }
}

// Scene building shared by the run-outcome tests.
public abstract class RunOutcomeTest : EngineTest
{
    protected static Fruit Equip(string definition, double value)
    {
        var fruit = NewFruit(definition, value);
        PlayerProfileHandler.GivePlayerProfile_Fruit(fruit);
        PlayerCharacter.EquipNewFruit(fruit);
        return fruit;
    }

    // The player character whose fruit rolls (its character prefab as the fruit's definition holds it), the main camera and the HUD.
    protected static PlayerCharacter Player()
    {
        new GameObject("Main Camera") { tag = "MainCamera" }.AddComponent<Camera>();
        Hud();
        var player = Make<PlayerCharacter>("Player");
        Set(player, "fallbackFruitDefinition", AssetLoader.GetFruitDefinition("Red Apple"));
        player.transform.position = new Vector3(0, 2, 40);
        player.gameObject.SetActive(true);
        return player;
    }

    // The score tracker (the player's, if there is one) with this run's figures.
    protected static PlayerScoreTracker RunScore(float distance, int scrap, int mounts)
    {
        Steps(1);
        if (Object.FindObjectOfType<PlayerScoreTracker>() == null)
            PlayerScoreTracker.StartTracking();
        Steps(1);
        var tracker = Object.FindObjectOfType<PlayerScoreTracker>();
        Set(tracker, "distanceTravelled", distance);
        Set(tracker, "scrapCollected", scrap);
        Set(tracker, "mountsEntered", mounts);
        return tracker;
    }

    // The market menu with its buttons and texts.
    protected static FruitMarketMenu Market()
    {
        var menu = Make<FruitMarketMenu>("Market");
        New<Camera>("Preview Camera", menu.transform);
        Set(menu, "choiceMenu", New<Transform>("Choice", menu.transform).gameObject);
        Set(menu, "sellNotification", New<Transform>("Sold", menu.transform).gameObject);
        Set(menu, "statsFrame", New<RectTransform>("Stats", menu.transform));
        Set(menu, "fruitTitle", New<Localize>("Title", menu.transform));
        var preview = New<UI_3DFruitPreviewHandler>("Preview", menu.transform);
        Set(preview, "fruitLocation", New<RectTransform>("Spot", menu.transform));
        Set(menu, "fruitPreviewer", preview);
        foreach (string text in new[] { "fruitSubTitle", "totalTrickPoints", "trickPointsPayout", "totalDistance", "totalDistancePayout",
            "scrapCollected", "sellButtonText", "premiumBoostTitle", "premiumBoostText", "adBoostTitle", "fruitValueDisplay" })
            Set(menu, text, New<TextMeshProUGUI>(text, menu.transform));
        foreach (string button in new[] { "sellButton", "premiumBoostButton", "adBoostButton" })
            Set(menu, button, New<RectTransform>(button, menu.transform).gameObject.AddComponent<Button>());
        var money = Make<ParticleSystem>("Money", menu.transform);
        money.gameObject.AddComponent<ParticleAttractTimed>().MagnetPoint = Camera.main.transform;
        Set(menu, "moneyPS", money);
        var moneyDisplay = New<UI_PlayerMoneyDisplay>("Money Display", menu.transform);
        Set(moneyDisplay, "displayText", New<TextMeshProUGUI>("Text", moneyDisplay.transform));
        Set(menu, "moneyDisplay", moneyDisplay);
        menu.gameObject.SetActive(true);
        return menu;
    }

    // The HUD canvas with the health display.
    protected static HealthDisplay Hud()
    {
        var canvas = new GameObject("HUD").AddComponent<Canvas>();
        var display = New<Transform>("Health", canvas.transform).gameObject;
        display.AddComponent<RectTransform>();
        display.SetActive(false);
        var health = display.AddComponent<HealthDisplay>();
        Set(health, "fillImage", New<Image>("Fill", canvas.transform));
        Set(health, "trailingFillImage", New<Image>("Trail", canvas.transform));
        Set(health, "healthBarIcons", new GameObject[0]);
        display.SetActive(true);
        return health;
    }

    // The challenge update menu as its prefab holds it: menu → first stage → updater with three displayers.
    protected static UI_ChallengeUpdateMenu ChallengeMenu(out ChallengeUpdater updater, out UI_SingleChallengeDisplayer[] displayers)
    {
        var menu = Make<UI_ChallengeUpdateMenu>("Challenge Update Menu");
        var stage = Make<MenuStage>("Stage", menu.transform);
        Set(menu, "firstStage", stage);
        Set(menu, "fruitIconDisplay", New<Image>("Icon", menu.transform));
        Set(menu, "titleDisplay", New<Localize>("Title", menu.transform));
        Set(menu, "subTitleDisplay", New<TextMeshProUGUI>("Sub", menu.transform));
        updater = New<ChallengeUpdater>("Updater", stage.transform);
        Set(updater, "levelTextParams", New<LocalizationParamsManager>("Level", updater.transform));
        Set(updater, "challengeUpdateDisplayRoot", New<Transform>("Update Root", updater.transform).gameObject);
        var levelUp = New<Transform>("Level Up Root", updater.transform).gameObject;
        levelUp.SetActive(false);
        Set(updater, "levelUpDisplayRoot", levelUp);
        Set(updater, "levelUpDisplayTitleParams", New<LocalizationParamsManager>("Level Up Title", updater.transform));
        Set(updater, "levelUpDescription", New<Localize>("Level Up Text", updater.transform));
        Set(updater, "continueButton", New<Button>("Continue", updater.transform));
        Set(updater, "OnChallengeUpdaterCompleted", new UnityEvent());
        displayers = new UI_SingleChallengeDisplayer[3];
        for (int i = 0; i < 3; i++)
            displayers[i] = ChallengeDisplayer(updater.transform);
        Set(updater, "challengeDisplayers", displayers);
        menu.gameObject.SetActive(true);
        // The scene's leaderboard menu, opened when the updater completes.
        MenuWith<LeaderboardMenu>(out _, "Board Stage");
        return menu;
    }

    protected static UI_SingleChallengeDisplayer ChallengeDisplayer(Transform parent)
    {
        var d = New<UI_SingleChallengeDisplayer>("Challenge", parent);
        Set(d, "challengeNameDisplay", New<Localize>("Name", d.transform));
        Set(d, "challengeDescriptionDisplay", New<Localize>("Description", d.transform));
        Set(d, "challengeDescriptionParams", New<LocalizationParamsManager>("Params", d.transform));
        Set(d, "challengeProgressTextDisplay", New<TextMeshProUGUI>("Progress", d.transform));
        Set(d, "progressSlider", New<Slider>("Slider", d.transform));
        Set(d, "collectRewardButton", New<Button>("Collect", d.transform));
        Set(d, "displayRewardCollectedObject", New<Transform>("Collected", d.transform).gameObject);
        return d;
    }
}
