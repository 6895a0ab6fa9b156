/*
 * Drives the store, rewarded-ad, achievement, leaderboard and analytics code end to end through
 * the engine loop. Each test builds only the handler objects and menu fields it touches. From the
 * MetaTest base, Make and New create components, Set and Get reach private fields by name, Steps
 * advances frames so coroutines and callbacks run, and Saved reads the persisted profile.
 * Purchases and ads finish through test hooks on the EasyMobile types, so the order of a click, a
 * completion call and the following steps decides what a test can observe. Analytics is checked by
 * capturing printed log output.
 */
using System;
using System.Collections.Generic;
using EasyMobile;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.SocialPlatforms;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Store, ads, achievements, leaderboards and analytics (J36-J40); the base and builders are in MetaGameTests.cs.
/// </summary>
public class MetaServicesTests : MetaTest
{
    /// <summary>
    /// A new player starts with 50 premium and 0 scrap. The Gold Pile adds 160 premium (50 → 210).
    /// The starter pack adds 160 premium, 400 scrap and the dog bonus (210 → 370), and marks the
    /// offer as claimed.
    /// </summary>
    [Fact]
    public void J36_PremiumStorePurchases()
    {
        // The store handler exists before any purchase completes, so completions are granted at
        // once instead of waiting as in the pre-init test.
        new GameObject("IAP").AddComponent<IAPHandler>();
        PremiumStoreMenu store = Make<PremiumStoreMenu>("Premium Store");
        MenuStage stage = New<MenuStage>("Store Stage", store);
        // The stage starts inactive, so only opening the menu enables it.
        stage.gameObject.SetActive(false);
        Set(store, "firstStage", stage);
        GameObject storeRoot = new GameObject("Store"), offline = new GameObject("Offline");
        Set(store, "storeRoot", storeRoot);
        Set(store, "cannontConnectRoot", offline);
        // One currency pack and the limited-time starter pack sit under the stage, as the scene
        // nests them.
        PremiumStoreButton gold = MakeStoreButton(IAPProductTypes.CurrencyTeir2, stage);
        PremiumStoreButton starter = MakeStoreButton(IAPProductTypes.StarterPack, stage);
        Set(store, "storeButtons", new[] { gold, starter });
        // The store is activated only after every field is set, so it wakes with its stage, roots
        // and buttons assigned.
        store.gameObject.SetActive(true);

        // Opening through UIHandler counts one store visit in IAPStoreVisits. With the store
        // reachable, it shows the store root and hides the offline root.
        UIHandler.OpenMenu_PremiumStoreMenu();
        Assert.True(storeRoot.activeSelf && !offline.activeSelf);
        // The gold button shows its product's price and a "+ " payout of 160 in premium format.
        // Its localisation term pairs the Store/ prefix with the product type name.
        Assert.Equal("$4.99", ((TextMeshProUGUI)Get(gold, "priceDisplay")).text);
        Assert.Equal("+ " + StringUtilities.FormatPremiumOutput(160), ((TextMeshProUGUI)Get(gold, "payoutDisplay")).text);
        Assert.Equal("Store/CurrencyTeir2", ((I2.Loc.Localize)Get(gold, "nameDisplay")).Term);
        Assert.Equal(1, PlayerPrefs.GetInt("IAPStoreVisits"));

        // The billing stand-in answers unpaid: nothing is granted and the offer stays unclaimed.
        starter.GetComponent<Button>().onClick.Invoke();
        // Two steps let the purchase callback arrive; premium stays at the starting 50 and scrap
        // at 0.
        Steps(2);
        Assert.Equal((50, 0), (PlayerProfileHandler.GetPlayerProfile_Premium(), PlayerProfileHandler.GetPlayerProfile_Scrap()));
        Assert.False(PlayerProfileHandler.GetLimitedTimeOfferProfile().OfferClaimed(IAPProductTypes.StarterPack));

        gold.GetComponent<Button>().onClick.Invoke();
        // The click alone grants nothing. The completion call names the product, and the next two
        // steps deliver the grant, which is already in the saved profile (210).
        InAppPurchasing.CompletePurchaseForTest("Gold Pile");
        Steps(2);
        Assert.Equal(210, Saved().GetPremium());

        starter.GetComponent<Button>().onClick.Invoke();
        InAppPurchasing.CompletePurchaseForTest("Starter Pack");
        Steps(2);
        Assert.Equal(370, PlayerProfileHandler.GetPlayerProfile_Premium());
        // Scrap goes from 0 to 400, and the dog bonus and the claimed offer reach the saved
        // profile as well as the live one.
        Assert.Equal(400, Saved().GetScrap());
        Assert.True(Saved().GetDogBonusProfile().IsDogBonusActive());
        Assert.True(Saved().GetLimitedTimeOfferProfile().OfferClaimed(IAPProductTypes.StarterPack));

        // Restoring finds nothing more to grant.
        Make<RestorePurchasesButton>().RestorePurchases();
        // The totals stay at 370 and 400 after restoring, so the starter pack already granted is
        // not paid a second time.
        Steps(2);
        Assert.Equal((370, 400), (PlayerProfileHandler.GetPlayerProfile_Premium(), PlayerProfileHandler.GetPlayerProfile_Scrap()));

        // Closing destroys the store object after a step. Unity's overloaded == then makes the
        // destroyed reference compare equal to null.
        store.CloseMenu();
        Steps(1);
        Assert.True(store == null);
    }

    /// <summary>
    /// Purchases completed before any IAPHandler exists are held by the listener and granted when
    /// the handler is added. Some Chunks adds 25, but only at that moment (50 → 75). Two starter
    /// packs then pay once: 75 + 160 = 235 premium and 400 scrap.
    /// </summary>
    [Fact]
    public void PreInitPurchaseWaitsAndOfferPaysOnce()
    {
        // A purchase completed before the store handler exists waits for it.
        IAPHandler.ListenForPreInitPurchases();
        InAppPurchasing.CompletePurchaseForTest("Some Chunks");
        // Still 50: the purchase is waiting, not granted.
        Assert.Equal(50, PlayerProfileHandler.GetPlayerProfile_Premium());
        new GameObject("IAP").AddComponent<IAPHandler>();
        // Adding the handler grants the waiting 25 at once, with no steps needed.
        Assert.Equal(75, PlayerProfileHandler.GetPlayerProfile_Premium());

        // The starter pack is a limited-time offer: once claimed, a second one grants nothing.
        InAppPurchasing.CompletePurchaseForTest("Starter Pack");
        InAppPurchasing.CompletePurchaseForTest("Starter Pack");
        Assert.Equal(235, PlayerProfileHandler.GetPlayerProfile_Premium());
        Assert.Equal(400, PlayerProfileHandler.GetPlayerProfile_Scrap());
    }

    [Fact]
    public void J37_RewardedAds()
    {
        // Audio and both audio settings are turned on, so the volume checks can tell the muted ad
        // state (0) from restored audio (1).
        AudioManager.InstanceCheck();
        GameSettings.SetMusicStatus(true);
        GameSettings.SetSFXStatus(true);
        new GameObject("Ads").AddComponent<AdsHandler>();
        // Only one rewarded ad runs at a time: CanShowRewardedAd turns false while one shows and
        // is true again afterwards.
        Assert.True(AdsHandler.CanShowRewardedAd());

        // The idle earnings doubled: audio is off while the ad shows, the callback pays and audio returns.
        Set(PlayerProfileHandler.GetPlayerProfile(), "m_DateTimeOfAppLeave", DateTime.UtcNow.AddSeconds(-10060).ToString());
        OutOfGameRewarder idle = MakeOutOfGameRewarder();
        Steps(30);
        Assert.True(((Button)Get(idle, "adBoostButton")).interactable);
        idle.AdBoostPressed();
        // Both VCAs drop to 0 as soon as the boost starts the ad, before any step.
        Assert.Equal(0f, Volume("vca:/Music"));
        Assert.Equal(0f, Volume("vca:/Sound Effects"));
        Assert.False(AdsHandler.CanShowRewardedAd());
        // Three steps finish the ad. The callback restores both volumes, saves the doubled money
        // (about 250) and hides the rewarder's UI root.
        Steps(3);
        Assert.Equal(1f, Volume("vca:/Music"));
        Assert.Equal(1f, Volume("vca:/Sound Effects"));
        Assert.InRange(Saved().GetMoney(), 249.9, 250.1);
        Assert.False(((RectTransform)Get(idle, "uiRoot")).gameObject.activeSelf);

        // The dog-house reward (scrap) doubled.
        MakeMainMenu();
        MenuStageDogHouseReward dogHouse = MakeDogHouse();
        MakeInGameRewarder(610);
        // Seeding Unity's random generator with 1 makes the dog-house reward come out as scrap, as
        // the next assert confirms.
        UnityEngine.Random.InitState(1);
        Steps(1);
        UIHandler.OpenMenu_DogHouseMenu();
        Steps(1);
        Assert.Equal(InGameRewarder.RewardType.Scrap, InGameRewarder.GetRewardType());
        Assert.True(((Button)Get(dogHouse, "doubleButton")).interactable);
        dogHouse.DoublePressed();
        // The double button turns off at the press, before the ad ends.
        Assert.False(((Button)Get(dogHouse, "doubleButton")).interactable);
        Steps(3);
        // After the ad, the doubled scrap reads 100 in the saved profile, the dog house has closed
        // and music is back at 1.
        Assert.Equal(100, Saved().GetScrap());
        Assert.False(dogHouse.IsOpen());
        Assert.Equal(1f, Volume("vca:/Music"));
    }

    [Fact]
    public void SkippedAdPaysNothingAndAudioFollowsSettings()
    {
        // Music on and sound effects off: after each ad, audio returns to these settings, not to
        // full volume.
        AudioManager.InstanceCheck();
        GameSettings.SetMusicStatus(true);
        GameSettings.SetSFXStatus(false);
        new GameObject("Ads").AddComponent<AdsHandler>();
        List<bool> results = new List<bool>();

        // The flag makes the next ad a skip. Its callback hears false exactly once, and another ad
        // can still be shown.
        Advertising.SkipNextRewardedAdForTest = true;
        AdsHandler.ShowRewardedAd(results.Add);
        Steps(3);
        Assert.Equal(new List<bool> { false }, results);
        Assert.True(AdsHandler.CanShowRewardedAd());

        // The skipped ad's caller is not paid by the next ad.
        List<bool> next = new List<bool>();
        AdsHandler.ShowRewardedAd(next.Add);
        Steps(3);
        // The first caller still holds only its false, so the second ad's reward reaches only the
        // second callback.
        Assert.Equal(new List<bool> { false }, results);
        Assert.Equal(new List<bool> { true }, next);
        Assert.Equal(1f, Volume("vca:/Music"));
        Assert.Equal(0f, Volume("vca:/Sound Effects"));

        // No ad loads: after the 10 s time-out its caller hears false once, audio returns and the next ad pays
        // only its own caller.
        Advertising.NoFillForTest = true;
        List<bool> unfilled = new List<bool>();
        AdsHandler.ShowRewardedAd(unfilled.Add);
        // 11 * 60 steps run past the 10 s time-out.
        Steps(11 * 60);
        Assert.Equal(new List<bool> { false }, unfilled);
        Assert.Equal(1f, Volume("vca:/Music"));
        Advertising.NoFillForTest = false;
        List<bool> filled = new List<bool>();
        AdsHandler.ShowRewardedAd(filled.Add);
        Steps(3);
        Assert.Equal(new List<bool> { false }, unfilled);
        Assert.Equal(new List<bool> { true }, filled);

        // No connection: no ad is offered.
        Application.internetReachability = NetworkReachability.NotReachable;
        Assert.False(AdsHandler.CanShowRewardedAd());
    }

    [Fact]
    public void J38_Achievements()
    {
        new GameObject("Achievements").AddComponent<AchievementHandler>();
        // One step lets the handler start before any unlock is requested.
        Steps(1);
        AchievementProfile achievements = PlayerProfileHandler.GetAchievementProfile();

        // Signed out: nothing is recorded.
        AchievementHandler.UnlockAchievement(AchievementTypes.BuildTractor);
        Assert.False(achievements.CheckAchievementStatus(AchievementTypes.BuildTractor));

        SignIn();
        AchievementHandler.UnlockAchievement(AchievementTypes.BuildTractor);
        Assert.True(achievements.CheckAchievementStatus(AchievementTypes.BuildTractor));
        // An unlock reports 100 progress to game services. An explicit progress call reports its
        // own value (40) and leaves the profile flag unset.
        Assert.Equal(100.0, GameServices.GetAchievementProgressForTest("BuildTractor"));
        AchievementHandler.UpdateAchievementProgress(AchievementTypes.FiftyFruit, 40f);
        Assert.Equal(40.0, GameServices.GetAchievementProgressForTest("FiftyFruit"));

        // A delayed unlock is made (profile and game services) after its real-time wait; a repeat request is dropped.
        AchievementHandler.DelayAchievementUnlock(AchievementTypes.RollCow, 2f);
        AchievementHandler.DelayAchievementUnlock(AchievementTypes.RollCow, 0f);
        // The first request set a 2 s wait, and the zero-delay repeat did not shorten it. After 60
        // steps nothing is unlocked; 70 more pass the wait.
        Steps(60);
        Assert.False(achievements.CheckAchievementStatus(AchievementTypes.RollCow));
        Steps(70);
        Assert.True(achievements.CheckAchievementStatus(AchievementTypes.RollCow));
        Assert.Equal(100.0, GameServices.GetAchievementProgressForTest("RollCow"));
        Assert.False(achievements.CheckAchievementStatus(AchievementTypes.FiftyFruit));

        // A money change saves the profile, so Saved now holds the unlocks. The status check
        // passes for BuildTractor and RollCow combined into one value.
        PlayerProfileHandler.ChangePlayerProfile_Money(1);
        AchievementProfile saved = Saved().GetAchievementProfile();
        Assert.True(saved.CheckAchievementStatus(AchievementTypes.BuildTractor | AchievementTypes.RollCow));
        Assert.False(saved.CheckAchievementStatus(AchievementTypes.UpgradeCannon));
    }

    [Fact]
    public void J39_Leaderboards()
    {
        LeaderboardHandler.GetLeaderboards(); // no handler yet: nothing is loaded
        LeaderboardHandler handler = new GameObject("Leaderboards").AddComponent<LeaderboardHandler>();
        // One step lets the handler start before sign-in.
        Steps(1);
        SignIn();

        handler.ReportScore(1234, "Distance");
        // The update flag reads true once and is cleared by that read.
        Assert.True(LeaderboardHandler.CheckIfScoreWasUpdated());
        Assert.False(LeaderboardHandler.CheckIfScoreWasUpdated());
        handler.LoadPlayerScore("Distance");
        handler.LoadRivalsLeaderboard("Distance", 20, TimeScope.AllTime, UserScope.Global);
        handler.LoadTop20Loeaderboard("Distance", 1, 20, TimeScope.AllTime, UserScope.Global);
        // All three loads are still pending until steps pass.
        Assert.False(LeaderboardHandler.HasAllLeaderboardData());
        Steps(2);
        Assert.True(LeaderboardHandler.HasAllLeaderboardData());
        Assert.Equal(1234f, LeaderboardHandler.GetPlayerLeaderboardEntry().value);
        LeaderboardEntryData rival = Assert.Single(LeaderboardHandler.GetRivalLeaderboardEntries());
        // The only rival is the local user at rank 1 with the 1234 just reported.
        Assert.Equal((1, GameServices.LocalUserId, 1234f), (rival.rank, rival.userID, rival.value));
        Assert.Single(LeaderboardHandler.GetTop20LeaderboardEntries());

        // Reloaded after a better run: the score read before becomes the previous entry.
        handler.ReportScore(2000, "Distance");
        // The boards are fetched again before the next load, so the 1234 entry read earlier
        // becomes the previous entry.
        LeaderboardHandler.GetLeaderboards();
        handler.LoadPlayerScore("Distance");
        Steps(2);
        Assert.Equal(2000f, LeaderboardHandler.GetPlayerLeaderboardEntry().value);
        Assert.Equal(1234f, LeaderboardHandler.GetPreviousLeaderboardEntry().value);

        // The stage as its menu holds it: the rank-up graphic (already started), the loading fruit, both lists,
        // the entry and divider prefabs.
        MenuStageLeaderboard stage = Make<MenuStageLeaderboard>("Leaderboard Stage");
        LeaderboardRankUp rankUp = Make<LeaderboardRankUp>("Rank Up");
        GameObject root = New<Animator>("Root", rankUp).gameObject;
        TextMeshProUGUI rankText = New<TextMeshProUGUI>("Rank", rankUp);
        Set(rankUp, "root", root);
        Set(rankUp, "rankText", rankText);
        Set(rankUp, "rankMessageText", New<TextMeshProUGUI>("Message", rankUp));
        Set(rankUp, "rankBG_Image", New<Image>("Background", rankUp));
        rankUp.gameObject.SetActive(true);
        Set(stage, "rankUpGraphic", rankUp);
        GameObject loading = New<Transform>("Loading Fruit", stage).gameObject;
        Set(stage, "loadingFruit", loading);
        // The strings must match the stage's private field names exactly, since Set reaches them
        // by name.
        foreach (string list in new[] { "rival_Leaderboard", "rival_LeaderboardEntries", "top20_Leaderboard", "top20_LeaderboardEntries", "top20_PlayerScoreEnty" })
            Set(stage, list, New<Transform>(list, stage).gameObject);
        foreach (string prefab in new[] { "entry_Rank1", "entry_Rank2", "entry_Rank3", "entry_PlayerSmall", "entry_PlayerLarge", "entry_FlatColour", "entry_PatternedColour", "divider_Black", "divider_Brown" })
        {
            // Each entry prefab gets the three text fields that the stage fills with a name, a
            // rank and a distance.
            LeaderboardEntry entry = Prefab<LeaderboardEntry>(prefab);
            entry.playerNameTextMesh = New<TextMeshProUGUI>("Name", entry);
            entry.playerRankTextMesh = New<TextMeshProUGUI>("Rank", entry);
            entry.distanceTextMesh = New<TextMeshProUGUI>("Distance", entry);
            Set(stage, prefab, entry.gameObject);
        }

        // The boards as an earlier visit left them; opening the stage generates them again, so the rank changes.
        Steps(1);
        // Seed 5 makes the debug boards repeatable; previous is the player's rank from that
        // earlier generation.
        UnityEngine.Random.InitState(5);
        LeaderboardHandler.Debug_GetLeaderboards();
        int previous = LeaderboardHandler.Debug_GetPlayerLeaderboardEntry().rank;
        stage.OpenMenuStage();
        Steps(2);
        int rank = LeaderboardHandler.Debug_GetPlayerLeaderboardEntry().rank;
        Assert.True(previous != 0 && previous != rank);
        // Ranks are zero-based in the data and shown plus one. When the stage opens, the rank-up
        // shows the old rank while the root and the loading fruit are visible.
        Assert.Equal(StringUtilities.FormatRankOutput(previous + 1), rankText.text);
        Assert.True(root.activeSelf && loading.activeSelf);
        Steps(150); // the rank-up counts to the new rank, then the lists fill
        Assert.Equal(StringUtilities.FormatRankOutput(rank + 1), rankText.text);
        Assert.False(loading.activeSelf);
        Transform top20 = ((GameObject)Get(stage, "top20_LeaderboardEntries")).transform;
        // Entries and dividers alternate, so entry n sits at child 2n. Child 0 is rank 0 with its
        // icon, and child 8 is the fifth entry, "5. debugplayer5".
        Assert.Equal(39, top20.childCount); // 20 entries, 19 dividers
        Assert.Equal(StringUtilities.FormatRankIconOutput(0), top20.GetChild(0).GetComponent<LeaderboardEntry>().playerRankTextMesh.text);
        Assert.Equal("5. debugplayer5", top20.GetChild(8).GetComponent<LeaderboardEntry>().playerNameTextMesh.text);
        // The player's own row is named from its zero-based rank plus one, followed by ". PLAYER".
        Assert.Equal(rank + 1 + ". PLAYER", ((GameObject)Get(stage, "top20_PlayerScoreEnty")).GetComponentInChildren<LeaderboardEntry>().playerNameTextMesh.text);
        // After 240 more steps the rank-up graphic has hidden its root.
        Steps(240);
        Assert.False(root.activeSelf);

        // The initial scene is set to Leaderboard so that closing the stage can be seen loading
        // MainMenu; 90 steps let the scene change finish.
        SceneManager.SetInitialScene("Leaderboard");
        stage.CloseMenuStage();
        Steps(90);
        Assert.Equal("MainMenu", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void J40_AnalyticsAndSessions()
    {
        AppSessionHandler session = null;
        string log = Output(() => { session = new GameObject("Session").AddComponent<AppSessionHandler>(); Steps(1); });
        Assert.Contains("Analytics event: app_sessionOpen_localTime dayOfWeek=" + DateTime.Now.DayOfWeek, log);

        // A short trip away keeps the session.
        log = Output(() => { EngineLoop.ApplicationFocus(false); EngineLoop.ApplicationFocus(true); });
        Assert.DoesNotContain("app_session", log);

        // Over a minute away closes it (with its compost count) and opens a new one.
        AppSessionHandler.IncreaseCompostCount();
        AppSessionHandler.IncreaseCompostCount();
        EngineLoop.ApplicationPause(true);
        // Backdates the pause by two minutes instead of waiting. The absence triggers the close,
        // but the logged length stays "<1 minute".
        Set(session, "timeOnLossOfFocusOrPause", (DateTime?)DateTime.UtcNow.AddMinutes(-2));
        log = Output(() => EngineLoop.ApplicationPause(false));
        Assert.Contains("Analytics event: app_sessionClose length=<1 minute compostCount=2", log);
        Assert.Contains("app_sessionOpen_localTime", log);
        // Quitting closes the session opened on resume, whose compost count started again at 0.
        log = Output(EngineLoop.ApplicationQuit);
        Assert.Contains("app_sessionClose length=<1 minute compostCount=0", log);

        // Values go out in buckets; the distance leaves out the cannon's start (100 at level 2).
        PlayerProfileHandler.GetPersistantDistanceProfile().LevelUpCannon();
        log = Output(() =>
        {
            // Air time 25 falls in 20-40s and 41 in >40s. Wall ride 4 falls in <5m and 20 in
            // 10-20m. Scrap 25 is logged as 20 and 4 as 10.
            AnalyticsHandler.GameOver(25f, 4f, 3800f, 2, 25);
            AnalyticsHandler.GameOver(41f, 20f, 3500f, 2, 4);
        });
        Assert.Contains("gp_gameOver airTimeInSeconds=20-40s wallRideDistance=<5m distanceTravelled=4000 cannonLevel=2 scrapCollected=20", log);
        Assert.Contains("gp_gameOver airTimeInSeconds=>40s wallRideDistance=10-20m distanceTravelled=3500 cannonLevel=2 scrapCollected=10", log);
    }
}
