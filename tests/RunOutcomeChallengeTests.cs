using System.Collections.Generic;
using I2.Loc;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// J28–J30: challenge update after a run, viewing a fruit's challenges, a tutorial.
public class RunOutcomeChallengeTests : RunOutcomeTest
{
    static Button Collect(UI_SingleChallengeDisplayer d) => (Button)Get(d, "collectRewardButton");

    [Fact]
    public void J28_UpdateChallengesAfterRun()
    {
        SignIn(); // signed in, the leaderboard opens when the update completes
        Equip("Red Apple", 100);
        RunScore(distance: 150, scrap: 30, mounts: 1);
        ChallengeMenu(out ChallengeUpdater updater, out var displayers);
        double money = PlayerProfileHandler.GetPlayerProfile_Money();
        int premium = PlayerProfileHandler.GetPlayerProfile_Premium();

        UIHandler.OpenMenu_ChallengeUpdateMenu();
        Steps(50); // bars fill (0.5 s) then the results show
        foreach (var d in displayers)
            Collect(d).OnPointerClick(null);
        Assert.Equal(money + 50, PlayerProfileHandler.GetPlayerProfile_Money(), 3);
        Assert.Equal(10, PlayerProfileHandler.GetPlayerProfile_Scrap());
        Assert.Equal(premium + 1, PlayerProfileHandler.GetPlayerProfile_Premium());

        Steps(2);
        ((Button)Get(updater, "continueButton")).OnPointerClick(null);
        Steps(200); // level-up panel shows for 3 s
        var progress = PlayerProfileHandler.GetChallengeProfile().GetProgress(FruitTypes.Apple);
        Assert.Equal(2, progress.GetCurrentLevel());
        Assert.Equal(0f, progress.GetProgress(0));
        Assert.Equal("LevelRewards/LR_Level1", ((Localize)Get(updater, "levelUpDescription")).Term);
        Assert.Equal(10.5f, FruitLevelRewards.GetModifiedHealth(FruitTypes.Apple, 10f), 3);
        Assert.True(UIHandler.GetLeaderboardMenu().IsOpen());
        Assert.Equal(2, Saved().GetChallengeProfile().GetProgress(FruitTypes.Apple).GetCurrentLevel());
    }

    // A reward already collected cannot be claimed again, a shorter run keeps the best, and level 10 never levels up.
    [Fact]
    public void ChallengeRewardsOnceAndLevelCap()
    {
        Equip("Red Apple", 100);
        var progress = PlayerProfileHandler.GetChallengeProfile().GetProgress(FruitTypes.Apple);
        progress.SetCurrentLevel(12, true);
        Assert.Equal(10, progress.GetCurrentLevel());
        for (int i = 0; i < 3; i++)
            progress.SetProgress(i, 1f);
        progress.SetRewardCollected(0, true);
        progress.SetRewardCollected(1, true);
        RunScore(distance: 10, scrap: 0, mounts: 0);
        ChallengeMenu(out ChallengeUpdater updater, out var displayers);
        int premium = PlayerProfileHandler.GetPlayerProfile_Premium();

        UIHandler.OpenMenu_ChallengeUpdateMenu();
        Steps(50);
        Assert.False(Collect(displayers[0]).gameObject.activeSelf);
        Assert.True(Collect(displayers[2]).gameObject.activeSelf);
        Collect(displayers[2]).OnPointerClick(null);
        Collect(displayers[2]).OnPointerClick(null);
        Collect(displayers[0]).OnPointerClick(null);
        Assert.Equal(premium + 10, PlayerProfileHandler.GetPlayerProfile_Premium());
        Assert.Equal(0, PlayerProfileHandler.GetPlayerProfile_Scrap());

        Steps(2);
        ((Button)Get(updater, "continueButton")).OnPointerClick(null);
        Steps(30);
        Assert.Equal(10, progress.GetCurrentLevel());
        Assert.Equal(1f, progress.GetProgress(0));
        Assert.False(((GameObject)Get(updater, "levelUpDisplayRoot")).activeSelf);
        Assert.False(UIHandler.GetLeaderboardMenu().IsOpen()); // not signed in: MainMenu loads instead
        Steps(120);
        Assert.Equal("MainMenu", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
    }

    // Every kind of challenge in the dictionary: a second equal run keeps a single-run goal where it was and adds to a cumulative one.
    [Fact]
    public void EveryChallengeKind()
    {
        Equip("Banana", 100);
        var tracker = RunScore(distance: 30, scrap: 3, mounts: 1);
        Set(tracker, "airTime", 1f);
        Set(tracker, "trickPoints", 4f);
        var kinds = new HashSet<System.Type>();
        foreach (ChallengeSet set in AssetLoader.LoadChallengeDictionary().GetAllSets())
            for (int level = 1; level <= ChallengeSet.MAX_FRUIT_LEVEL; level++)
                for (int i = 0; i < ChallengeLevel.CHALLENGES_PER_LEVEL; i++)
                {
                    Challenge challenge = set.GetLevel(level).GetChallenge(i);
                    kinds.Add(challenge.GetType());
                    float first = challenge.GetUpdatedProgress(0f);
                    float second = challenge.GetUpdatedProgress(first);
                    Assert.InRange(first, 0.001f, 1f);
                    if (challenge.GetType().Name.StartsWith("Cumulative"))
                        Assert.True(second > first, challenge.name);
                    else
                        Assert.Equal(first, second);
                }
        Assert.Equal(10, kinds.Count);

        // Goal 100 with 53 stored: counts come back whole (53 + 10 = 63), trick points unrounded (53.5 + 4 = 57.5).
        var scrap = ScriptableObject.CreateInstance<CumulativeScrapCollectedChallenge>();
        var mounts = ScriptableObject.CreateInstance<CumulativeMountsUsedChallenge>();
        var points = ScriptableObject.CreateInstance<CumulativeTrickPointsEarnedChallenge>();
        scrap.SetScrapGoal(100);
        mounts.SetMountsGoal(100);
        points.SetPointsGoal(100);
        RunScore(distance: 30, scrap: 10, mounts: 10);
        Assert.Equal(0.63f, scrap.GetUpdatedProgress(0.53f), 4);
        Assert.Equal(0.63f, mounts.GetUpdatedProgress(0.53f), 4);
        Assert.Equal("53/100", scrap.GetProgressText(0.53f));
        Assert.Equal("53/100", mounts.GetProgressText(0.53f));
        Assert.Equal(0.575f, points.GetUpdatedProgress(0.535f), 4);
    }

    [Fact]
    public void J29_ViewFruitChallenges()
    {
        var progress = PlayerProfileHandler.GetChallengeProfile().GetProgress(FruitTypes.Apple);
        progress.SetProgress(0, 1f);
        progress.SetProgress(1, 0.5f);
        var scroller = Make<ChallengeInfoScroller>();
        var displayer = ChallengeDisplayer(scroller.transform);
        var title = New<LocalizationParamsManager>("Title", scroller.transform);
        var count = New<LocalizationParamsManager>("Count", scroller.transform);
        Set(scroller, "challengeDisplayer", displayer);
        Set(scroller, "challengeLevelTitleParams", title);
        Set(scroller, "challengeCountParams", count);
        scroller.gameObject.SetActive(true);
        var text = (TextMeshProUGUI)Get(displayer, "challengeProgressTextDisplay");

        scroller.InitWithFruitType(FruitTypes.Apple); // opens on the first unfinished challenge
        Assert.Equal("15/30", text.text);
        Assert.Equal("1/3", count.GetParameterValue("COUNT"));
        Assert.Equal("1", title.GetParameterValue("LVL"));
        scroller.IterateViewedChallenge(1);
        Assert.Equal("0/1", text.text);
        Assert.Equal("ChallengeTitles/CT_SingleMountsGoal", ((Localize)Get(displayer, "challengeNameDisplay")).Term);
        scroller.IterateViewedChallenge(1); // wraps to the first
        Assert.Equal("ChallengeDescriptions/Complete", text.text);
        scroller.IterateViewedChallenge(-1);
        Assert.Equal("0/1", text.text);
    }

    // The tree-picking tutorial from the shipped set, started by the orchard's trigger and led on by its stages' saved events.
    [Fact]
    public void J30_PlayTutorial()
    {
        var hidden = new GameObject("Tree Store Button");
        var hider = Make<OnboardingObjectHider>();
        Set(hider, "tutorialToComplete", TutorialTypes.TreePicking);
        Set(hider, "objectsToHideIfNotComplete", new[] { hidden });
        hider.gameObject.SetActive(true);
        Assert.False(hidden.activeSelf);

        // The orchard on the menu canvas: its trees frame, swipe handler and the page of the starter tree with its buttons.
        var orchard = Make<OrchardMenu>("Orchard", New<Canvas>("Menu Canvas").transform);
        New<CanvasScaler>("Scaler", orchard);
        Set(orchard, "treesFrame", New<RectTransform>("Trees Frame", orchard).gameObject);
        var swipe = New<UI_SwipeHandler>("Swipe", orchard);
        var page = Make<TreeLayoutItem>("Tree Page", orchard.transform); // its display is J11's
        foreach (string button in new[] { "upgradeButton", "instaGrowButton" })
            Set(page, button, New<RectTransform>(button, page).gameObject.AddComponent<Button>());
        Set(page, "upgradeButtonCost", New<TextMeshProUGUI>("Cost", page));
        Set(orchard, "layoutItems", new List<GameObject> { page.gameObject });
        var trigger = Make<TutorialTrigger>("Tutorial Trigger", orchard.transform);
        Set(trigger, "tutorialType", TutorialTypes.TreePicking);
        trigger.gameObject.SetActive(true);
        orchard.gameObject.SetActive(true);
        FruitTree tree = PlayerProfileHandler.GetPlayerProfile_TreeSlots()[0];
        Set(page, "m_FruitTree", tree);
        Steps(2);
        Assert.True(TutorialHandler.IsInTutorial());
        Assert.False((bool)Get(swipe, "canSwipe"));
        var stages = Object.FindObjectOfType<TutorialTreePicking>().GetComponentsInChildren<TutorialStage>(true);
        Assert.Equal(4, stages[0].GetComponentInChildren<UI_ObjectHilighter>().transform.childCount); // four shadows around the trees frame

        Steps(121); // the first stage moves on after 2 s, to the upgrade, its button hilighted
        Assert.True(stages[1].gameObject.activeSelf);
        // The insta-grow stage tops premium up to the price when premium (not money) is short.
        PlayerProfileHandler.ChangePlayerProfile_Premium(-PlayerProfileHandler.GetPlayerProfile_Premium());
        PlayerProfileHandler.ChangePlayerProfile_Money(1000);
        page.UpgradeButtonPressed();
        Steps(1);
        Assert.True(stages[2].gameObject.activeSelf);
        Assert.Equal(10, PlayerProfileHandler.GetPlayerProfile_Premium());

        PlayerProfileHandler.ChangePlayerProfile_Scrap(5); // saving is restricted until the tutorial is done
        Assert.Equal(0, Saved().GetScrap());
        page.InstaGrowButtonPressed();
        Steps(1);
        Assert.True(stages[3].gameObject.activeSelf);
        orchard.SetChosenFruitTree(tree);
        orchard.PickFruit(); // picking completes it
        Steps(1);
        Assert.False(TutorialHandler.IsInTutorial());
        Assert.True((bool)Get(swipe, "canSwipe"));
        var saved = Saved();
        Assert.True(saved.GetTutorialCompletionProfile().IsTutorialComplete(TutorialTypes.TreePicking));
        Assert.Equal(PlayerProfileHandler.GetPlayerProfile_Money(), saved.GetMoney());
        Assert.Equal(5, saved.GetScrap());

        hider.gameObject.SetActive(false);
        hider.gameObject.SetActive(true);
        Assert.True(hidden.activeSelf);
        trigger.TriggerTutorial(); // a completed tutorial does not start again
        Assert.False(TutorialHandler.IsInTutorial());
    }

    static void Touch(TouchPhase phase, int frames)
    {
        Input.SetTouches(new Touch { fingerId = 1, phase = phase, position = new Vector2(500f, 500f) });
        Steps(frames);
    }

    // The introduction from the main menu's trigger: its Roll button gives the fruit and loads the tutorial level, whose
    // stage opens on the scene change with markets held back until the jump; entering the market completes it, and the
    // market's own tutorial follows there, done on the sale.
    [Fact]
    public void IntroductionLeadsThroughTheTutorialLevelToTheMarket()
    {
        var trigger = Make<TutorialTrigger>();
        Set(trigger, "tutorialType", TutorialTypes.Introduction);
        trigger.gameObject.SetActive(true);
        Steps(130); // the welcome stage moves on after 2 s
        var stages = Object.FindObjectOfType<TutorialIntroduction>().GetComponentsInChildren<TutorialStage>(true);
        Assert.True(stages[1].gameObject.activeSelf);
        // The tutorial level's objects, awake as it becomes active: the generator of the tutorial biome and the player.
        UnityEngine.SceneManagement.SceneManager.sceneUnloaded += _ =>
        {
            var generator = Make<LevelGenerator>();
            Set(generator, "useTutorialBiome", true).gameObject.SetActive(true);
            Player();
        };
        stages[1].GetComponentInChildren<Button>().OnPointerClick(null);
        Assert.Equal("Red Apple", PlayerCharacter.GetEquippedFruit().GetDefinition().name);
        Steps(70);
        Assert.Equal(SceneHandler.Scenes.TUTORIAL, UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
        Assert.False(LevelGenerator.CanSpawnMarkets());
        Steps(60);
        Assert.True(stages[3].gameObject.activeSelf); // the level has loaded: swipe to roll
        Touch(TouchPhase.Began, 2);
        Touch(TouchPhase.Ended, 1);
        Input.SetTouches();
        Assert.True(stages[4].gameObject.activeSelf);
        Assert.Equal(4, stages[4].GetComponentInChildren<UI_ObjectHilighter>().transform.childCount); // the health display hilighted
        Object.FindObjectOfType<RollingMovement>().GetComponent<Rigidbody>().velocity = Vector3.forward * 25f;
        Steps(2);
        Assert.True(stages[5].gameObject.activeSelf); // up to speed: jump
        Touch(TouchPhase.Began, 1);
        Touch(TouchPhase.Stationary, 120);
        Touch(TouchPhase.Ended, 1);
        Input.SetTouches();
        Assert.True(LevelGenerator.CanSpawnMarkets());

        // The market (J26's), on a canvas, its choice menu holding the market intro's trigger.
        var market = Market();
        market.gameObject.AddComponent<Canvas>();
        var marketTrigger = Make<TutorialTrigger>("Tutorial Trigger", ((GameObject)Get(market, "choiceMenu")).transform);
        Set(marketTrigger, "tutorialType", TutorialTypes.MarketIntro).gameObject.SetActive(true);
        FruitMarketMenu.StartMarketMenu();
        Assert.True(Saved().GetTutorialCompletionProfile().IsTutorialComplete(TutorialTypes.Introduction));
        Steps(2); // the market intro starts as the menu shows, on the stats
        stages = Object.FindObjectOfType<Tutorial>().GetComponentsInChildren<TutorialStage>(true);
        Assert.Equal(4, stages[0].GetComponentInChildren<UI_ObjectHilighter>().transform.childCount);
        stages[0].GetComponentInChildren<Button>().OnPointerClick(null); // continue: sell
        Steps(1);
        Assert.True(stages[1].gameObject.activeSelf);
        market.Sell();
        Steps(1);
        Assert.False(TutorialHandler.IsInTutorial());
        Assert.True(Saved().GetTutorialCompletionProfile().IsTutorialComplete(TutorialTypes.MarketIntro));
    }
}
