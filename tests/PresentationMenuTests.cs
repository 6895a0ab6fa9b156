/*
 * Tests for the currency HUD and fly-in overlay, the developer menu and test components, and the
 * main-menu mountain, garage and cannon. Each test builds its objects, advances frames with Steps,
 * and checks profile values, text, camera states and log output. Icon and Bar place the currency
 * icons at x 200, 540 and 880. The overlay's top bar sits at y 1800 and the HUD's at 1850, so a
 * money position shows which bar is in front. The assertions show the profile starting at 50
 * money, 50 premium and 0 scrap, and Touch plays one finger through the input system.
 */
using System.IO;
using I2.Loc;
using MoreMountains.NiceVibrations;
using ScriptsForTesting;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Xunit;
using static PresentationTests;

/// <summary>J45–J47: the currency HUD and fly-in, the developer menu and test components, the main-menu mountain.</summary>
public class PresentationMenuTests : EngineTest
{

    /// <summary>
    /// Creates a RectTransform under the bar and puts it at the given world position, so position
    /// assertions can be traced back to these numbers.
    /// </summary>
    static RectTransform Icon(Component bar, string name, Vector3 at)
    {
        RectTransform icon = New<RectTransform>(name, bar);
        icon.position = at;
        return icon;
    }

    /// <summary>
    /// Fixes money at x 200, scrap at 540 and premium at 880, with only y differing between bars;
    /// Set hands back the bar it was given, which is what Bar returns.
    /// </summary>
    static TopBar Bar(TopBar bar, float y)
    {
        Set(bar, "moneyIcon", Icon(bar, "Money", new Vector3(200f, y, 0f)));
        Set(bar, "scrapIcon", Icon(bar, "Scrap", new Vector3(540f, y, 0f)));
        return Set(bar, "premiumIcon", Icon(bar, "Premium", new Vector3(880f, y, 0f)));
    }

    // The fly-in overlay prefab: a canvas with its own top bar and one attracted particle system per currency.
    static CurrencyParticleSystem FlyInPrefab()
    {
        CurrencyParticleSystem overlay = Prefab<CurrencyParticleSystem>("Currency Particles");
        overlay.gameObject.AddComponent<Canvas>();
        // The overlay's own bar starts inactive at y 1800; while a fly-in runs, the money position
        // reads 1800 instead of the HUD's 1850.
        TopBar bar = Bar(New<TopBar>("Top Bar", overlay), 1800f);
        bar.gameObject.SetActive(false);
        Set(overlay, "topBar", bar);
        // Each solo or duo group is an inactive child of the overlay's bar, stored in the overlay
        // field of the same name.
        foreach (string solo in new[] { "soloMoney", "soloScrap", "soloPremium", "duoScrapPremium" })
        {
            GameObject part = new GameObject(solo);
            part.transform.SetParent(bar.transform);
            part.SetActive(false);
            Set(overlay, solo, part);
        }
        foreach (string currency in new[] { "Money", "Scrap", "Premium" })
        {
            // One non-looping particle system per currency with a 1 s lifetime, so the three
            // seconds stepped in J45 outlast it; its Magnet child is the point the test checks
            // lands on the overlay's money icon.
            ParticleSystem particles = Prefab<RectTransform>(currency + " Particles").gameObject.AddComponent<ParticleSystem>();
            ParticleSystem.MainModule main = particles.main;
            main.loop = false;
            main.startLifetime = 1f;
            particles.gameObject.AddComponent<ParticleAttractTimed>().MagnetPoint = New<RectTransform>("Magnet", particles);
            Set(overlay, "prefab_" + currency + "PS", particles);
        }
        return overlay;
    }

    [Fact]
    public void J45_CurrencyHudAndFlyIn()
    {
        // The HUD bar sits at y 1850, 50 above the overlay's bar, so the two can be told apart by
        // position.
        TopBar hud = Bar(Make<TopBar>("HUD Top Bar"), 1850f);
        TextMeshProUGUI money = New<TextMeshProUGUI>("Money Text", hud), scrap = New<TextMeshProUGUI>("Scrap Text", hud), premium = New<TextMeshProUGUI>("Premium Text", hud);
        Set(New<UI_PlayerMoneyDisplay>("Money Display", hud), "displayText", money);
        Set(New<UI_PlayerScrapDisplay>("Scrap Display", hud), "displayText", scrap);
        Set(New<UI_PlayerPremiumDisplay>("Premium Display", hud), "displayText", premium);
        hud.gameObject.SetActive(true);
        CurrencyParticleSystemHandler handler = Make<CurrencyParticleSystemHandler>();
        // Set returns the handler, so it can be activated in the same chain.
        Set(handler, "prefab", FlyInPrefab()).gameObject.SetActive(true);
        // One second of frames lets each display show the starting balances of 50.
        Steps(60);
        Assert.Equal(StringUtilities.FormatMoneyOutputWithoutIcon(50), money.text);
        Assert.Equal(StringUtilities.FormatPremiumOutputWithoutIcon(50), premium.text);
        Assert.Equal(new Vector2(200f, 1850f), TopBar.GetMoneyWorldPosition());

        // A sale pays out: the money flies from the button to the overlay's own top bar, which goes in front.
        CurrencyParticleSystem flyIn = CurrencyParticleSystemHandler.PlayMoneyParticleWithTopBar(new Vector2(540f, 400f));
        // The profile changes after the fly-in starts; the later expected 1550 is 50 + 1500, so
        // these calls add to the balance.
        PlayerProfileHandler.ChangePlayerProfile_Money(1500);
        PlayerProfileHandler.ChangePlayerProfile_Scrap(30);
        // While the overlay is up, the money position comes from its bar at y 1800 rather than the
        // HUD's 1850.
        Assert.Equal(new Vector2(200f, 1800f), TopBar.GetMoneyWorldPosition());
        ParticleAttractTimed attract = flyIn.GetComponentInChildren<ParticleAttractTimed>();
        // The magnet has been moved onto the overlay bar's money icon at (200, 1800).
        Assert.Equal(new Vector3(200f, 1800f, 0f), attract.MagnetPoint.position);
        int arrived = 0;
        bool finished = false;
        attract.OnParticleReachesDestination += () => arrived++;
        flyIn.finishedShowing += () => finished = true;

        // Three seconds of frames, well past the 1 s particle lifetime, so every particle has
        // arrived and the overlay has finished.
        Steps(60 * 3);
        Assert.True(arrived > 0);
        Assert.True(finished);
        Assert.True(flyIn == null);                                       // the overlay removes itself
        Assert.Equal(new Vector2(200f, 1850f), TopBar.GetMoneyWorldPosition());
        Assert.Equal(StringUtilities.FormatMoneyOutputWithoutIcon(1550), money.text);
        Assert.Equal(StringUtilities.FormatScrapOutputWithoutIcon(30), scrap.text);
        // 2e27 is formatted with the suffix ee and two decimals.
        Assert.EndsWith("2.00 ee", StringUtilities.FormatMoneyOutputWithoutIcon(2e27));  // the last suffix
    }

    [Fact]
    public void CurrencyFlyIn_WithoutHandler_GivesNothing()
    {
        CurrencyParticleSystem flyIn = null;
        // No CurrencyParticleSystemHandler exists in this test, so the call returns null and logs
        // a message naming the missing instance.
        string log = Output(() => flyIn = CurrencyParticleSystemHandler.PlayScrapParticleWithTopBar(Vector2.zero));
        Assert.Null(flyIn);
        Assert.Contains("CurrencyParticleSystemHandler instance", log);
    }

    [Fact]
    public void J46_DeveloperMenuAndTestComponents()
    {
        // Sets up the prompt handler that DeletePlayerProfile later asks through.
        PromptHandler();
        Canvas canvas = new GameObject("Developer Canvas").AddComponent<Canvas>();
        // Sorting order 5; the delete prompt is expected at 6, one above this canvas.
        canvas.sortingOrder = 5;
        DeveloperMenu developer = New<DeveloperMenu>("Developer Menu", canvas);
        TMP_InputField field = New<TMP_InputField>("Amount", canvas);
        Set(developer, "inputField", field);

        // Money goes 50 + 100 = 150, premium 50 + 7 = 57, and scrap 0 + 25 = 25; the "1.5" entry
        // adds nothing.
        developer.GiveMoney(100f);
        developer.GivePremium(7);
        field.text = "25";
        developer.GiveScrapFromInputField();
        field.text = "1.5";                                               // not a whole number: nothing given
        developer.GiveMoneyFromInputField();
        Assert.Equal(150, PlayerProfileHandler.GetPlayerProfile_Money());
        Assert.Equal(57, PlayerProfileHandler.GetPlayerProfile_Premium());
        Assert.Equal(25, PlayerProfileHandler.GetPlayerProfile_Scrap());
        Assert.Contains("Money = 150", Output(developer.DebugLogPlayerProfile));

        developer.ToggleFPSCounter();
        // 100 frames at 60 FPS give 1000 / 60 ≈ 16.7 ms, shown rounded as 17.
        Steps(100);
        Assert.True(FPSCounter.IsActive());
        Assert.Equal("17 ms : 60 FPS", Object.FindObjectOfType<UI_FrameRateCounterAndDisplay>().GetComponent<TextMeshProUGUI>().text);
        developer.ToggleFPSCounter();
        Assert.False(FPSCounter.IsActive());

        developer.DeletePlayerProfile();                                  // asks first, drawn above the menu
        TwoStepSystem prompt = OpenPrompt();
        Assert.Equal(6, prompt.GetComponent<Canvas>().sortingOrder);
        // Money stays at 150 until the prompt is confirmed; after that the profile is back to its
        // starting 50 and the save file is gone.
        Assert.Equal(150, PlayerProfileHandler.GetPlayerProfile_Money());
        prompt.ConfirmButtonPressed();
        Assert.Equal(50, PlayerProfileHandler.GetPlayerProfile_Money());
        Assert.False(File.Exists(SavingBackend.FileHandler.GetGameSaveFilePath()));

        // The ad tester shows the ready ad and plays it; the purchase tester still cannot buy.
        new GameObject("Ads").AddComponent<AdsHandler>();
        new GameObject("IAP").AddComponent<IAPHandler>();
        AdsHandlerTester adsTester = Make<AdsHandlerTester>();
        TextMeshProUGUI adStatus = New<TextMeshProUGUI>("Status", adsTester);
        Button adButton = New<Button>("Play", adsTester);
        bool? rewarded = null;
        Set(adsTester, "rewardedAdLoadedStatus", adStatus);
        Set(adsTester, "rewardedAdButton", adButton);
        // The callback stores the reported success, so the nullable stays null if the ad never
        // completes.
        Set(adsTester, "rewardedAdCompleted", (AdsHandler.RewardedAdCompleted)(success => rewarded = success));
        IAPHandlerTester iapTester = Make<IAPHandlerTester>();
        TextMeshProUGUI amount = New<TextMeshProUGUI>("Amount", iapTester);
        Set(iapTester, "amountText", amount);
        Set(iapTester, "purchaseButton", New<Button>("Buy", iapTester));
        Set(iapTester, "purchaseButtonText", New<TextMeshProUGUI>("Buy Text", iapTester));
        adsTester.gameObject.SetActive(true);
        iapTester.gameObject.SetActive(true);
        Steps(3);
        Assert.StartsWith("Rewarded Ad is loaded!", adStatus.text);
        Assert.True(adButton.interactable);
        adsTester.PlayRewardedAd();
        Steps(3);
        Assert.True(rewarded);

        Assert.StartsWith("You have ", amount.text);
        // Clearing the text shows that a failed purchase writes the "You have" line again.
        amount.text = string.Empty;
        string log = Output(() => { iapTester.PurchaseButton(); Steps(2); });
        Assert.Contains("failed: payment declined", log);
        Assert.StartsWith("You have ", amount.text);
        // Premium is 50 because the profile was reset by the delete prompt, and the declined
        // purchase added nothing.
        Assert.Equal(50, PlayerProfileHandler.GetPlayerProfile_Premium());

        // The preview tester steps through its definitions with the arrow keys, wrapping at either end.
        FruitPreviewTester previews = Make<FruitPreviewTester>();
        Set(previews.gameObject.AddComponent<UI_3DFruitPreviewHandler>(), "fruitLocation", New<RectTransform>("Spot", previews));
        Set(previews, "testDefinitions", new[] { AssetLoader.GetFruitDefinition("Red Apple"), AssetLoader.GetFruitDefinition("Banana") });
        previews.gameObject.SetActive(true);
        // Left arrow from index 0 wraps to index 1, the last of the two definitions, and only one
        // preview character remains.
        Input.SetKeyDown(KeyCode.LeftArrow);
        Steps(2);
        Assert.Equal(1, Get(previews, "currentFruitIndex"));
        Assert.Single(Object.FindObjectsOfType<FruitPreviewCharacter>());

        // The save tester loads a biome, destroys it, then unloads the bundles, a step a time.
        SaveTestingComponent saveTest = Make<SaveTestingComponent>();
        // Set returns the tester, so it is activated in the same chain.
        Set(saveTest, "biomeReference", "Assets/Biomes/Meadow.asset").gameObject.SetActive(true);
        // Three seconds of frames, after which LoadBiome for Meadow gives null; two more seconds
        // follow, and the joined log must show load, destroy, unload in that order.
        log = Output(() => Steps(60 * 3));
        Assert.True(AssetLoader.LoadBiome("Meadow") == null);
        log += Output(() => Steps(60 * 2));
        int loaded = log.IndexOf("BiomeLoaded"), destroyed = log.IndexOf("Biome Destroyed"), unloaded = log.IndexOf("Bundles Unloaded");
        Assert.True(loaded >= 0 && loaded < destroyed && destroyed < unloaded, log);
        Assert.DoesNotContain("Unable to open", log);
    }

    /// <summary>
    /// Sends one touch with finger id 0 for one frame; an Ended touch gets a second frame with no
    /// touches so the release is cleared.
    /// </summary>
    static void Touch(Vector2 at, TouchPhase phase, Vector2 delta = default(Vector2))
    {
        Input.SetTouches(new Touch { fingerId = 0, position = at, phase = phase, deltaPosition = delta });
        Steps(1);
        if (phase == TouchPhase.Ended)
        {
            Input.SetTouches();
            Steps(1);
        }
    }

    [Fact]
    public void J47_MainMenuMountainAndCameras()
    {
        // Vibration on and haptics reported, so the cannon launch adds to HapticCount.
        GameSettings.SetVibrateStatus(true);
        MMVibrationManager.DeviceHasHaptics = true;
        InputHandler.IsTouching();                                          // the scene's input handler
        Camera mountainCam = new GameObject("Mountain Camera", typeof(Camera), typeof(MountainCamera)).GetComponent<Camera>();
        mountainCam.transform.position = new Vector3(0f, 0f, -10f);
        // The mountain camera starts disabled and must be enabled once the main menu is the only
        // open menu.
        mountainCam.enabled = false;
        MenuWith<MainMenu>(out _, "Home");
        MountainRotator mountain = new GameObject("Mountain").AddComponent<MountainRotator>();
        // The sphere collider is the target the raycaster hits when the screen centre is tapped.
        InspectorEventCaller dogHouse = new GameObject("Dog House", typeof(SphereCollider)).AddComponent<InspectorEventCaller>();
        Set(dogHouse, "soundEffectToPlay", Sound("event:/J47/Woof"));
        int clicks = 0;
        ((UnityEvent<RaycastHit>)Get(dogHouse, "OnClick")).AddListener(hit => clicks++);
        new GameObject("Raycaster").AddComponent<MountainRaycaster>();
        Steps(2);
        Assert.True(UIHandler.IsOnlyOpenMenu_MainMenu());
        Assert.True(mountainCam.enabled);

        Vector2 centre = new Vector2(540f, 960f);
        Touch(centre, TouchPhase.Began);
        Touch(centre, TouchPhase.Ended);
        // One Began and Ended pair at the same point counts as exactly one click and plays the dog
        // house's sound.
        Assert.Equal(1, clicks);
        Assert.Equal("event:/J47/Woof", FMODUnity.RuntimeManager.LastOneShotPath);

        // A drag after the idle spin has begun keeps its release speed.
        Steps(60 * 6);
        Assert.Equal(0.05f, (float)Get(mountain, "yRotator"));
        Vector3 before = mountain.transform.forward;
        Touch(new Vector2(200f, 300f), TouchPhase.Began);
        // Five moves of 54 px each carry the finger from 200 to 470, 270 px in all, giving a
        // release speed above 1 and a turn above 20°.
        for (int i = 0; i < 5; i++)
            Touch(new Vector2(254f + 54f * i, 300f), TouchPhase.Moved, new Vector2(54f, 0f));
        Touch(new Vector2(470f, 300f), TouchPhase.Ended);
        Assert.True((float)Get(mountain, "yRotator") > 1f);
        Assert.True(Vector3.Angle(before, mountain.transform.forward) > 20f);
        // The drag is not counted as a click.
        Assert.Equal(1, clicks);
        // Two seconds after release the spin has stopped at 0; five more seconds and the idle spin
        // is back at 0.05.
        Steps(120);
        Assert.Equal(0f, (float)Get(mountain, "yRotator"));
        Steps(300);
        Assert.Equal(0.05f, (float)Get(mountain, "yRotator"));

        // The garage stage swaps to the garage camera and hides its signs.
        GarageVisuals garage = Make<GarageVisuals>();
        Animator garageRig = New<Animator>("Rig", garage);
        Camera garageCam = New<Camera>("Garage Camera", garage);
        Canvas sign = New<Canvas>("Sign", garage);
        garage.gameObject.SetActive(true);
        // The garage camera stays off until its stage opens.
        Assert.False(garageCam.enabled);
        MenuStageGarage garageStage = Make<MenuStageGarage>();
        garageStage.OpenMenuStage();
        Assert.True(garageCam.enabled && !mountainCam.enabled && !sign.gameObject.activeSelf);
        Assert.True(garageRig.GetBool("InGarageMenu"));
        // Closing the stage shows the signs again and clears InGarageMenu.
        garageStage.CloseMenuStage();
        Assert.True(sign.gameObject.activeSelf && !garageRig.GetBool("InGarageMenu"));

        // The cannon shows the saved level's model and plays the launch, then calls back.
        CannonVisuals cannon = Make<CannonVisuals>();
        New<Animator>("Rig", cannon);
        Camera cannonCam = New<Camera>("Cannon Camera", cannon);
        Transform spawn = new GameObject("Spawn").transform;
        spawn.SetParent(cannon.transform);
        Set(cannon, "cannonSpawnLocation", spawn);
        Set(cannon, "cannonLevelPrefabs", new[] { Prefab<Animator>("Cannon 1").gameObject, Prefab<Animator>("Cannon 2").gameObject });
        cannon.gameObject.SetActive(true);
        // After one frame the reset profile's level picks the first of the two cannon prefabs,
        // cloned under the spawn point.
        Steps(1);
        Assert.Equal("Cannon 1(Clone)", spawn.GetChild(0).name);
        bool launched = false;
        int haptics = MMVibrationManager.HapticCount;
        // The cannon camera takes over at once; the callback has not run after two seconds but has
        // after three, with one haptic played.
        CannonVisuals.PlayShootAnimation(() => launched = true);
        Assert.True(cannonCam.enabled && !garageCam.enabled);
        Steps(60 * 2);
        Assert.False(launched);
        Steps(60);
        Assert.True(launched);
        Assert.Equal(haptics + 1, MMVibrationManager.HapticCount);
    }
}
