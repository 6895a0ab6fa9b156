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

    [Fact]
    public void J30_PlayTutorial()
    {
        Equip("Red Apple", 100);
        var hud = Hud();
        var hidden = new GameObject("Boost Button");
        var hider = Make<OnboardingObjectHider>();
        Set(hider, "tutorialToComplete", TutorialTypes.MarketIntro);
        Set(hider, "objectsToHideIfNotComplete", new[] { hidden });
        hider.gameObject.SetActive(true);
        Assert.False(hidden.activeSelf);

        // The tutorial prefab: a wait stage then a wait-for-sale stage with a highlighter.
        var prefab = Prefab<Tutorial>("Market Intro Tutorial");
        Set(prefab, "tutorialType", TutorialTypes.MarketIntro);
        Set(prefab, "raycastBlocker", New<Transform>("Blocker", prefab.transform).gameObject);
        prefab.gameObject.AddComponent<Canvas>();
        var wait = Set(Make<TutorialStage_WaitAndContinue>("Wait", prefab.transform), "waitTime", 1f);
        var sell = Make<TutorialStage_WaitForFruitSell>("Sell", prefab.transform);
        New<UI_ObjectHilighter>("Hilighter", sell.transform);
        var grow = Make<TutorialStage_WaitForInstaGrow>("Insta-Grow", prefab.transform);
        Set(prefab, "Stages", new List<TutorialStage> { wait, sell, grow });
        Set(Resources.Load<TutorialSet>("Tutorial Set/DefaultTutorialSet"), "marketIntro", prefab);

        var trigger = Make<TutorialTrigger>();
        Set(trigger, "tutorialType", TutorialTypes.MarketIntro);
        trigger.gameObject.SetActive(true);
        Steps(1);
        Assert.True(TutorialHandler.IsInTutorial());
        // The clone's inspector events, as the prefab wires them.
        var tutorial = Object.FindObjectOfType<Tutorial>();
        var stages = tutorial.GetComponentsInChildren<TutorialStage>(true);
        var hilighter = tutorial.GetComponentInChildren<UI_ObjectHilighter>(true);
        On(stages[0], "onWaitFinised", () => { stages[0].CloseStage(); stages[1].OpenStage(); });
        On(hilighter, "OnStart", hilighter.HilightHealthDisplay);
        On(stages[1], "OnFruitSold", () => { stages[1].CloseStage(); tutorial.TutorialComplete(); });

        Steps(70); // the wait stage moves on after 1 s
        Assert.True(stages[1].gameObject.activeSelf);
        Assert.Equal(4, hilighter.transform.childCount); // four shadows around the health display

        // The insta-grow stage, on the orchard's tree, tops premium up to the price when premium (not money) is short.
        var orchard = Make<OrchardMenu>();
        New<CanvasScaler>("Scaler", orchard.transform);
        orchard.gameObject.SetActive(true);
        var page = Make<TreeLayoutItem>();
        Set(page, "m_FruitTree", FruitTree.CreateInstance(AssetLoader.GetTreeDefinition("Basic Apple Tree"), System.DateTime.UtcNow.ToString()));
        Set(orchard, "layoutItems", new List<GameObject> { page.gameObject });
        PlayerProfileHandler.ChangePlayerProfile_Premium(-PlayerProfileHandler.GetPlayerProfile_Premium());
        Assert.True(PlayerProfileHandler.GetPlayerProfile_Money() >= 10);
        stages[2].OpenStage();
        Assert.Equal(10, PlayerProfileHandler.GetPlayerProfile_Premium());

        PlayerProfileHandler.ChangePlayerProfile_Scrap(5); // saving is restricted until the tutorial is done
        Assert.Equal(0, Saved().GetScrap());
        PlayerCharacter.SellAndCollectCurrentFruit();
        Steps(1);
        Assert.False(TutorialHandler.IsInTutorial());
        var saved = Saved();
        Assert.True(saved.GetTutorialCompletionProfile().IsTutorialComplete(TutorialTypes.MarketIntro));
        Assert.Equal(PlayerProfileHandler.GetPlayerProfile_Money(), saved.GetMoney());

        hider.gameObject.SetActive(false);
        hider.gameObject.SetActive(true);
        Assert.True(hidden.activeSelf);
        trigger.TriggerTutorial(); // a completed tutorial does not start again
        Assert.False(TutorialHandler.IsInTutorial());
    }
}
