using System.Reflection;
using I2.Loc;
using PlayerProfileBackend;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Xunit;
using static RunScene;

// J25–J27: riding a mount, selling at the market, game over (sell or revive).
public class RunOutcomeTests : EngineTest
{
    // The equipped mount's prefab and a spawner for its classification, as a level chunk holds them.
    static MountSpawner Spawner(MountTypes type, MountBase mountPrefab)
    {
        PlayerProfileHandler.GetMountUnlockProfile().GetEquippedMount(type).mountPrefab = mountPrefab.gameObject;
        var config = ScriptableObject.CreateInstance<MountSpawnConfig>();
        Set(config, "mountClassification", type);
        var spawner = Make<MountSpawner>();
        Set(spawner, "spawnConfig", config);
        spawner.gameObject.SetActive(true);
        return spawner;
    }

    static T MountPrefab<T>(string name) where T : MountBase
    {
        var mount = Prefab<Rigidbody>(name).gameObject;
        mount.AddComponent<MeshCollider>();
        var m = mount.AddComponent<T>();
        Set(m, "playerMountPosition", new GameObject("Seat").Under(mount.transform).transform);
        Set(m, "breakParticlesPrefab", Prefab<ParticleSystem>("Break"));
        return m;
    }

    [Fact]
    public void J25_RideMount()
    {
        FreshProfile();
        Equip("Red Apple", 100);
        var prefab = Set(MountPrefab<LandMount>("Tractor"), "timeToRideCart", 2f);
        Set(prefab, "tireEffects", new ParticleSystem[0]);
        var spawner = Spawner(MountTypes.Standard, prefab);
        Player();
        Steps(40);
        var ball = Object.FindObjectOfType<RollingMovement>();

        spawner.SpawnObject();
        var cart = spawner.GetComponentInChildren<LandMount>();
        Assert.NotNull(cart);
        Call(cart, "OnTriggerEnter", ball.GetComponent<Collider>());
        Assert.Null(cart.transform.parent); // leaves the chunk once ridden
        Assert.Same(cart, Get(ball, "currentMount"));
        Assert.Equal(1, PlayerScoreTracker.GetMountsEntered());

        Steps(60);
        Assert.InRange(cart.fuelPercentage, 0.4f, 0.6f);
        Steps(70); // fuel runs out: the cart breaks and drops the fruit
        Assert.True(cart == null);
        Assert.Null(Get(ball, "currentMount"));
        Assert.NotNull(GameObject.Find("Break(Clone)"));
    }

    // A bailed-out glider is thrown aside, not broken, can't be boarded again and goes after 3 s.
    [Fact]
    public void J25_GliderBailOut()
    {
        FreshProfile();
        Equip("Red Apple", 100);
        var spawner = Spawner(MountTypes.Glider, MountPrefab<GlidingMount>("CropDuster"));
        Player();
        Steps(2);
        var ball = Object.FindObjectOfType<RollingMovement>();
        spawner.SpawnObject();
        var glider = spawner.GetComponentInChildren<GlidingMount>();
        Call(glider, "OnTriggerEnter", ball.GetComponent<Collider>());
        Steps(10);

        ball.PlayerActionHold();
        ball.PlayerActionRelease();
        Assert.Null(Get(ball, "currentMount"));
        Assert.Null(GameObject.Find("Break(Clone)"));
        Call(glider, "OnTriggerEnter", ball.GetComponent<Collider>());
        Assert.Null(Get(ball, "currentMount"));
        Assert.Equal(1, PlayerScoreTracker.GetMountsEntered());
        Steps(200);
        Assert.True(glider == null);
    }

    // The market menu with its buttons and texts, and the main camera.
    static FruitMarketMenu Market()
    {
        var camera = new GameObject("Main Camera") { tag = "MainCamera" }.AddComponent<Camera>();
        var menu = Make<FruitMarketMenu>("Market");
        Child<Camera>("Preview Camera", menu.transform);
        Set(menu, "choiceMenu", new GameObject("Choice").Under(menu.transform));
        Set(menu, "sellNotification", new GameObject("Sold").Under(menu.transform));
        Set(menu, "statsFrame", Child<RectTransform>("Stats", menu.transform));
        Set(menu, "fruitTitle", Child<Localize>("Title", menu.transform));
        var preview = Child<UI_3DFruitPreviewHandler>("Preview", menu.transform);
        Set(preview, "fruitLocation", Child<RectTransform>("Spot", menu.transform));
        Set(menu, "fruitPreviewer", preview);
        foreach (string text in new[] { "fruitSubTitle", "totalTrickPoints", "trickPointsPayout", "totalDistance", "totalDistancePayout",
            "scrapCollected", "sellButtonText", "premiumBoostTitle", "premiumBoostText", "adBoostTitle", "fruitValueDisplay" })
            Set(menu, text, Child<TextMeshProUGUI>(text, menu.transform));
        foreach (string button in new[] { "sellButton", "premiumBoostButton", "adBoostButton" })
            Set(menu, button, Child<Button>(button, menu.transform));
        var money = Child<ParticleSystem>("Money", menu.transform, false);
        money.gameObject.AddComponent<ParticleAttractTimed>().MagnetPoint = camera.transform;
        Set(menu, "moneyPS", money);
        var moneyDisplay = Child<UI_PlayerMoneyDisplay>("Money Display", menu.transform);
        Set(moneyDisplay, "displayText", Child<TextMeshProUGUI>("Text", moneyDisplay.transform));
        Set(menu, "moneyDisplay", moneyDisplay);
        menu.gameObject.SetActive(true);
        return menu;
    }

    [Fact]
    public void J26_SellAtMarket()
    {
        FreshProfile();
        var fruit = Equip("Red Apple", 100);
        Player();
        var tracker = RunScore(distance: 500, scrap: 7, mounts: 0);
        Set(tracker, "trickPoints", 1000f);
        var menu = Market();
        var challenges = ChallengeMenu(out _, out _);
        var entry = Make<MarketEntryPoint>();
        Set(entry, "mountainMusic", Set(ScriptableObject.CreateInstance<MusicReference>(), "eventName", "event:/Music/Mountain"));
        entry.gameObject.SetActive(true);
        entry.SetExitPoint(new Vector3(0, 0, 540));
        var ball = Object.FindObjectOfType<RollingMovement>().GetComponent<Collider>();
        double money = PlayerProfileHandler.GetPlayerProfile_Money();
        int premium = PlayerProfileHandler.GetPlayerProfile_Premium();

        Call(entry, "OnTriggerEnter", ball);
        Assert.True(((GameObject)Get(menu, "choiceMenu")).activeSelf);
        Assert.True(TimescaleManager.IsPaused());
        Assert.Equal(540, ball.transform.position.z);
        Steps(1);
        // The exit point is 500 m on (1000 m in all): 100 + 100 × 1000 × 0.001 + 100 × 1000 × 0.0001 = 210, tripled by the premium boost.
        menu.PremiumBoost();
        Assert.Equal(money + 630, PlayerProfileHandler.GetPlayerProfile_Money(), 3);
        Assert.Equal(premium - FruitMarketMenu.PREMIUM_BOOST_COST, PlayerProfileHandler.GetPlayerProfile_Premium());
        Assert.Equal(7, PlayerProfileHandler.GetPlayerProfile_Scrap());
        Assert.DoesNotContain(fruit, PlayerProfileHandler.GetPlayerProfile_Fruit());
        Assert.Equal(money + 630, Saved().GetMoney(), 3);

        Steps(250); // the sale plays for 4 s, then the challenge update opens
        Assert.True(challenges.IsOpen());
    }

    // Without enough premium the boost button is off; a failed ad keeps the menu, a watched ad doubles the sale.
    [Fact]
    public void J26_MarketBoostRules()
    {
        FreshProfile();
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
        Set(gameOver, "objectToShowOnGameOver", new GameObject("Game Over Panel").Under(gameOver.transform));
        Set(gameOver, "mulchPayoutText", Child<TextMeshProUGUI>("Payout", gameOver.transform));
        gameOver.gameObject.SetActive(true);
        var reviver = Make<PlayerReviver>();
        Set(reviver, "menuIfReviveFails", gameOver);
        Set(reviver, "reviveCounter", Child<TextMeshProUGUI>("Counter", reviver.transform, false));
        Set(reviver, "reviveBuildUpParticlesPrefab", Prefab<ParticleSystem>("Build Up"));
        Set(reviver, "reviveSpawnParticlesPrefab", Prefab<ParticleSystem>("Spawn"));
        foreach (string kind in new[] { "premium", "ad" })
        {
            Set(reviver, kind + "ReviveButton", Child<Button>(kind, reviver.transform));
            Set(reviver, kind + "ReviveTitle", Child<TextMeshProUGUI>(kind + " title", reviver.transform));
        }
        Set(reviver, "premiumCostDisplay", Child<TextMeshProUGUI>("Cost", reviver.transform));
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
        FreshProfile();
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
    public void J27_ReviveRules()
    {
        FreshProfile();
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
internal static class RunScene
{
    static GameObject prefabs;

    public static void FreshProfile()
    {
        SavingHandler.LiftSavingRestriction();
        PlayerProfileHandler.DeletePlayerProfile();
    }

    public static Fruit Equip(string definition, double value)
    {
        var fruit = new Fruit(AssetLoader.GetFruitDefinition(definition), DateTimeUtilities.GetDateTime());
        fruit.SetValue(value);
        PlayerProfileHandler.GivePlayerProfile_Fruit(fruit);
        PlayerCharacter.EquipNewFruit(fruit);
        return fruit;
    }

    // The player character whose fruit rolls (its character prefab as the fruit's definition holds it), and the HUD.
    public static PlayerCharacter Player()
    {
        var ball = Prefab<RollingMovement>("Ball");
        ball.gameObject.layer = LayerMask.NameToLayer("Player");
        ball.gameObject.AddComponent<Rigidbody>();
        ball.gameObject.AddComponent<SphereCollider>();
        ball.gameObject.AddComponent<CharacterHealth>();
        var definition = AssetLoader.GetFruitDefinition("Red Apple");
        EngineTest.Set(definition.GetCharacterDefinition(), "rollingCharacterPrefab", ball);
        StandardCanvas();
        Hud();
        var player = EngineTest.Make<PlayerCharacter>("Player");
        EngineTest.Set(player, "fallbackFruitDefinition", definition);
        player.transform.position = new Vector3(0, 2, 40);
        player.gameObject.SetActive(true);
        return player;
    }

    // The score tracker (the player's, if there is one) with this run's figures.
    public static PlayerScoreTracker RunScore(float distance, int scrap, int mounts)
    {
        EngineTest.Steps(1);
        if (Object.FindObjectOfType<PlayerScoreTracker>() == null)
            PlayerScoreTracker.StartTracking();
        EngineTest.Steps(1);
        var tracker = Object.FindObjectOfType<PlayerScoreTracker>();
        EngineTest.Set(tracker, "distanceTravelled", distance);
        EngineTest.Set(tracker, "scrapCollected", scrap);
        EngineTest.Set(tracker, "mountsEntered", mounts);
        return tracker;
    }

    public static T Child<T>(string name, Transform parent, bool active = true) where T : Component
    {
        var go = new GameObject(name).Under(parent);
        go.SetActive(active);
        return go.AddComponent<T>();
    }

    public static GameObject Under(this GameObject go, Transform parent)
    {
        go.transform.SetParent(parent);
        return go;
    }

    // A prefab: kept under an inactive holder, so it never runs; instantiating it gives a live copy.
    public static T Prefab<T>(string name) where T : Component
    {
        if (prefabs == null)
        {
            prefabs = new GameObject("Prefabs");
            prefabs.SetActive(false);
        }
        return new GameObject(name).Under(prefabs.transform).AddComponent<T>();
    }

    public static void Call(object target, string method, params object[] args)
    {
        target.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).Invoke(target, args);
    }

    // An inspector-wired listener on a serialized UnityEvent.
    public static void On(Component target, string field, UnityAction call)
    {
        if (EngineTest.Get(target, field) == null)
            EngineTest.Set(target, field, new UnityEvent());
        ((UnityEvent)EngineTest.Get(target, field)).AddListener(call);
    }

    // The standard canvas prefabs the game creates on demand (screen flash, world fill wheel), where the shipped definition lacks them.
    public static void StandardCanvas()
    {
        var definition = Resources.LoadAll<StandardCanvasDefinition>("UI")[0];
        if (definition.GetScreenEffectorPrefab() == null)
        {
            var effector = Prefab<ScreenEffector>("Screen Effector");
            effector.hitFlash = Child<Image>("Flash", effector.transform);
            EngineTest.Set(definition, "screenEffectorPrefab", effector);
        }
        if (definition.GetWorldUIDisplayerPrefab() == null)
        {
            var world = Prefab<WorldUIDisplayer>("World UI");
            var wheel = Child<FillBarDisplay>("Wheel", world.transform);
            EngineTest.Set(wheel, "fillImage", Child<Image>("Fill", wheel.transform));
            EngineTest.Set(world, "fillWheel", wheel);
            EngineTest.Set(definition, "worldUIDisplayerPrefab", world);
        }
    }

    // The profile as the save file holds it.
    public static PlayerProfile Saved()
    {
        var profile = new PlayerProfile();
        Assert.True(profile.LoadFromChunk(SavingBackend.FileHandler.LoadChunkFromFile()));
        return profile;
    }

    // The HUD canvas with the health display.
    public static HealthDisplay Hud()
    {
        var canvas = new GameObject("HUD").AddComponent<Canvas>();
        var display = new GameObject("Health").Under(canvas.transform);
        display.AddComponent<RectTransform>();
        display.SetActive(false);
        var health = display.AddComponent<HealthDisplay>();
        EngineTest.Set(health, "fillImage", Child<Image>("Fill", canvas.transform));
        EngineTest.Set(health, "trailingFillImage", Child<Image>("Trail", canvas.transform));
        EngineTest.Set(health, "healthBarIcons", new GameObject[0]);
        display.SetActive(true);
        return health;
    }

    // The challenge update menu as its prefab holds it: menu → first stage → updater with three displayers.
    public static UI_ChallengeUpdateMenu ChallengeMenu(out ChallengeUpdater updater, out UI_SingleChallengeDisplayer[] displayers)
    {
        var menu = EngineTest.Make<UI_ChallengeUpdateMenu>("Challenge Update Menu");
        var stage = EngineTest.Make<MenuStage>("Stage", menu.transform);
        EngineTest.Set(menu, "firstStage", stage);
        EngineTest.Set(menu, "fruitIconDisplay", Child<Image>("Icon", menu.transform));
        EngineTest.Set(menu, "titleDisplay", Child<Localize>("Title", menu.transform));
        EngineTest.Set(menu, "subTitleDisplay", Child<TextMeshProUGUI>("Sub", menu.transform));
        updater = Child<ChallengeUpdater>("Updater", stage.transform);
        EngineTest.Set(updater, "levelTextParams", Child<LocalizationParamsManager>("Level", updater.transform));
        EngineTest.Set(updater, "challengeUpdateDisplayRoot", new GameObject("Update Root").Under(updater.transform));
        var levelUp = new GameObject("Level Up Root").Under(updater.transform);
        levelUp.SetActive(false);
        EngineTest.Set(updater, "levelUpDisplayRoot", levelUp);
        EngineTest.Set(updater, "levelUpDisplayTitleParams", Child<LocalizationParamsManager>("Level Up Title", updater.transform));
        EngineTest.Set(updater, "levelUpDescription", Child<Localize>("Level Up Text", updater.transform));
        EngineTest.Set(updater, "continueButton", Child<Button>("Continue", updater.transform));
        EngineTest.Set(updater, "OnChallengeUpdaterCompleted", new UnityEvent());
        displayers = new UI_SingleChallengeDisplayer[3];
        for (int i = 0; i < 3; i++)
            displayers[i] = ChallengeDisplayer(updater.transform);
        EngineTest.Set(updater, "challengeDisplayers", displayers);
        menu.gameObject.SetActive(true);
        // The scene's leaderboard menu, opened when the updater completes.
        var board = EngineTest.Make<LeaderboardMenu>("Leaderboard");
        EngineTest.Set(board, "firstStage", EngineTest.Make<MenuStage>("Board Stage", board.transform));
        board.gameObject.SetActive(true);
        return menu;
    }

    public static UI_SingleChallengeDisplayer ChallengeDisplayer(Transform parent)
    {
        var d = Child<UI_SingleChallengeDisplayer>("Challenge", parent);
        EngineTest.Set(d, "challengeNameDisplay", Child<Localize>("Name", d.transform));
        EngineTest.Set(d, "challengeDescriptionDisplay", Child<Localize>("Description", d.transform));
        EngineTest.Set(d, "challengeDescriptionParams", Child<LocalizationParamsManager>("Params", d.transform));
        EngineTest.Set(d, "challengeProgressTextDisplay", Child<TextMeshProUGUI>("Progress", d.transform));
        EngineTest.Set(d, "progressSlider", Child<Slider>("Slider", d.transform));
        EngineTest.Set(d, "collectRewardButton", Child<Button>("Collect", d.transform));
        EngineTest.Set(d, "displayRewardCollectedObject", new GameObject("Collected").Under(d.transform));
        return d;
    }
}
