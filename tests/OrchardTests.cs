/*
 * Tests the orchard flow by building, in code, the menus and prefabs a scene would hold. It then
 * drives them through button handlers, simulated touches and engine steps. Menu roots stay
 * inactive while Set fills private fields by name and are activated last, so each component wakes
 * with its references in place. Prefabs hang under one inactive holder, so they never wake by
 * themselves. OpenOrchard, OrchardWithRipeFruit, BuildTreeStore and BuildStash chain the builders,
 * and each result is checked on both the live profile and the saved one read through Saved.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EasyMobile;
using I2.Loc;
using PlayerProfileBackend;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// J11–J18: the orchard, its trees and fruit, the tree store, the stash and the Fruitodex. Each
/// test builds the menus a scene would hold; prefabs sit under an inactive holder, as assets do.
/// </summary>
public class OrchardTests : EngineTest
{
    /// <summary>
    /// Parent for every prefab. Being inactive, it keeps components added beneath it from running
    /// Awake or OnEnable.
    /// </summary>
    readonly Transform prefabs;
    /// <summary>
    /// Filled by BuildMainMenu and read by the tests that check the orchard notification count;
    /// null until that runs.
    /// </summary>
    OrchardIconNotificationBadge badge;

    public OrchardTests()
    {
        GameObject holder = new GameObject("Prefabs");
        holder.SetActive(false);
        prefabs = holder.transform;
    }

    #region Scene building

    static GameObject UI(string name, Transform parent = null)
    {
        // Created with a RectTransform from the start, as UI components and layout groups need
        // one. The parent is set with worldPositionStays false, so local layout values are kept.
        GameObject go = new GameObject(name, typeof(RectTransform));
        if (parent != null)
            go.transform.SetParent(parent, false);
        return go;
    }

    static T Add<T>(string name, Transform parent) where T : Component => UI(name, parent).AddComponent<T>();

    static RectTransform Rect(string name, Transform parent) => (RectTransform)UI(name, parent).transform;

    static Button Btn(string name, Transform parent)
    {
        GameObject go = UI(name, parent);
        Button button = go.AddComponent<Button>();
        // The Image becomes the target graphic, so the button has something to tint when its
        // interactable state changes.
        button.targetGraphic = go.AddComponent<Image>();
        return button;
    }

    static T Stage<T>(string name, Transform parent) where T : Component
    {
        // Stages start inactive, so only the owning menu's open call enables them.
        GameObject go = UI(name, parent);
        go.SetActive(false);
        return go.AddComponent<T>();
    }

    /// <summary>
    /// OnPointerClick runs the listeners only for an active, interactable button, unlike
    /// onClick.Invoke. Clicking a disabled button therefore does nothing, and the store tests rely
    /// on this.
    /// </summary>
    static void Click(Button button) => button.OnPointerClick(new PointerEventData(null));

    /// <summary>
    /// Returns an active object of the type, or null when none exists.
    /// </summary>
    static T Find<T>() where T : UnityEngine.Object => UnityEngine.Object.FindObjectOfType<T>();

    MainMenu BuildMainMenu()
    {
        // The root stays inactive until firstStage is set, so MainMenu wakes with its home stage
        // assigned.
        GameObject root = UI("Main Menu");
        root.SetActive(false);
        MainMenu menu = root.AddComponent<MainMenu>();
        MenuStage home = Stage<MenuStage>("Home", root.transform);
        Set(menu, "firstStage", home);
        // The badge sits under the home stage; its root shows or hides it and its number text
        // shows the fruit count.
        badge = Add<OrchardIconNotificationBadge>("Orchard Badge", home.transform);
        Set(badge, "root", UI("Badge", badge.transform));
        Set(badge, "number", Add<TextMeshProUGUI>("Number", badge.transform));
        root.SetActive(true);
        return menu;
    }

    // The fields the discovery and keep/compost stages share.
    static void FruitStageFields(MenuStage stage)
    {
        Transform t = stage.transform;
        UI_3DFruitPreviewHandler preview = Add<UI_3DFruitPreviewHandler>("Preview", t);
        Set(preview, "fruitLocation", Rect("Fruit Location", preview.transform));
        Set(stage, "fruitPreview", preview);
        Set(stage, "fruitNameDisplay", Add<Localize>("Name", t));
        Set(stage, "frameCamera", Add<Camera>("Frame Camera", t));
        UI_FruitRarityBasedColorChanger colors = stage.gameObject.AddComponent<UI_FruitRarityBasedColorChanger>();
        // Four colour definitions are supplied; their values are left at defaults.
        Set(colors, "colorDefinitions", Enumerable.Range(0, 4).Select(i => ScriptableObject.CreateInstance<FruitRarityColorDefinition>()).ToArray());
        Set(colors, "background", Add<Image>("Background", t));
        Set(colors, "sunbeams", new Image[0]);
    }

    TreeLayoutItem TreeItemPrefab()
    {
        // The 2D page the orchard builds for each planted tree: name, details and the insta-grow,
        // upgrade and cut-down controls.
        TreeLayoutItem item = Add<TreeLayoutItem>("Tree Item", prefabs);
        Transform t = item.transform;
        Set(item, "treeName", Add<Localize>("Name", t));
        Set(item, "treeDetails", Add<TextMeshProUGUI>("Details", t));
        Set(item, "instaGrowButton", Btn("Insta Grow", t));
        Set(item, "instaGrowTitle", Add<TextMeshProUGUI>("Insta Grow Title", t));
        Set(item, "instaGrowCost", Add<TextMeshProUGUI>("Insta Grow Cost", t));
        Set(item, "upgradeButton", Btn("Upgrade", t));
        Set(item, "upgradeButtonTitle", Add<TextMeshProUGUI>("Upgrade Title", t));
        Set(item, "upgradeButtonCost", Add<TextMeshProUGUI>("Upgrade Cost", t));
        Set(item, "cutDownButton", Btn("Cut Down", t));
        return item;
    }

    TreeLayoutItem3D Tree3DPrefab()
    {
        TreeLayoutItem3DTree tree = Add<TreeLayoutItem3DTree>("Tree Model", prefabs);
        // Four spawn positions, matching the four fruit widgets the growth test expects on one
        // tree.
        Set(tree, "fruitUISpawnPositions", Enumerable.Range(0, 4).Select(i => Rect("Fruit Spot " + i, tree.transform)).ToArray());
        TreeLayoutItem3DFruit fruit = Add<TreeLayoutItem3DFruit>("Fruit UI", prefabs);
        Transform f = fruit.transform;
        Set(fruit, "fruitDisplayRoot", UI("Display", f));
        Set(fruit, "fillImage", Add<Image>("Fill", f));
        Set(fruit, "backgroundImage", Add<Image>("Back", f));
        Set(fruit, "countDownText", Add<TextMeshProUGUI>("Count Down", f));
        Set(fruit, "filledImages", UI("Filled", f));
        Set(fruit, "filledImage", Add<Image>("Filled Image", f));
        Set(fruit, "instaGrowChargeParticlesPrefab", Add<ParticleSystem>("Charge", prefabs));
        // Made with a plain Transform, unlike the UI pieces, and then moved under the holder.
        TreeLayoutItem3D item = new GameObject("Tree 3D").AddComponent<TreeLayoutItem3D>();
        item.transform.SetParent(prefabs);
        // Set returns its target, so the one call assigns the root and then parents the item's
        // tree transform under the item.
        Set(item, "treeRoot", new GameObject("Root").transform).GetTreeTransform().SetParent(item.transform);
        Set(item, "treeExamplePrefab", tree);
        Set(item, "outlineTreePrefab", Add<TreeLayoutItem3DTree>("Outline", prefabs));
        Set(item, "fruitUIPrefab", fruit);
        return item;
    }

    OrchardMenu BuildOrchard()
    {
        GameObject root = UI("Canvas - Orchard Menu");
        root.SetActive(false);
        // Portrait reference size for the orchard canvas.
        root.AddComponent<CanvasScaler>().referenceResolution = new Vector2(1080f, 1920f);
        OrchardMenu menu = root.AddComponent<OrchardMenu>();
        Set(menu, "layoutItemGroup", UI("Items", root.transform));
        Set(menu, "treesFrame", UI("Frame", root.transform));
        Set(menu, "orchardSlotDotsLayoutGroup", Rect("Dots", root.transform));

        // Stage order is the menu's: trees, discovery, keep/compost.
        MenuStageOrchardTrees trees = Stage<MenuStageOrchardTrees>("Trees", root.transform);
        Set(trees, "leftArrow", Btn("Left", trees.transform));
        Set(trees, "rightArrow", Btn("Right", trees.transform));
        MenuStageFruitDiscovery discovery = Stage<MenuStageFruitDiscovery>("Discovery", root.transform);
        FruitStageFields(discovery);
        Set(discovery, "continueButton", Btn("Continue", discovery.transform));
        MenuStageKeepCompostFruitFromTree keep = Stage<MenuStageKeepCompostFruitFromTree>("Keep Compost", root.transform);
        FruitStageFields(keep);
        Set(keep, "fruitValue", Add<TextMeshProUGUI>("Value", keep.transform));
        Set(keep, "fruitRarityDisplay", Add<Localize>("Rarity", keep.transform));
        Set(keep, "fruitRarityText", Add<TextMeshProUGUI>("Rarity Text", keep.transform));
        Set(keep, "compostValue", Add<TextMeshProUGUI>("Compost Value", keep.transform));
        // The trees stage opens first; discovery and keep/compost are entered from it.
        Set(menu, "firstStage", trees);

        // Prefabs for the tree page, the 3D tree, the buy-slot page, the buy-tree page and the
        // slot dot, all taken from the inactive holder.
        Set(menu, "treeLayoutItemPrefab", TreeItemPrefab());
        Set(menu, "treeLayoutItem3DPrefab", Tree3DPrefab());
        BuySlotLayoutItem buySlot = Add<BuySlotLayoutItem>("Buy Slot", prefabs);
        Set(buySlot, "button", Btn("Buy", buySlot.transform));
        Set(buySlot, "buttonTitle", Add<TextMeshProUGUI>("Title", buySlot.transform));
        Set(buySlot, "costText", Add<TextMeshProUGUI>("Cost", buySlot.transform));
        Set(menu, "buySlotLayoutItemPrefab", buySlot);
        Set(menu, "buyTreeLayoutItemPrefab", Add<BuyTreeLayoutItem>("Buy Tree", prefabs));
        OrchardSlotDot dot = Add<OrchardSlotDot>("Dot", prefabs);
        // The dot needs an Image to colour and a LayoutElement for the dots row.
        dot.gameObject.AddComponent<Image>();
        dot.gameObject.AddComponent<LayoutElement>();
        Set(menu, "orchardSlotDotPrefab", dot);

        // Activating last lets the orchard wake with every reference set.
        root.SetActive(true);
        return menu;
    }

    // Main menu and orchard as the MainMenu scene has them, with the orchard opened by its button.
    OrchardMenu OpenOrchard()
    {
        BuildMainMenu();
        OrchardMenu orchard = BuildOrchard();
        // One step lets both menus finish starting before the button is pressed. Two more let the
        // orchard open and build its pages.
        Steps(1);
        new GameObject("Orchard Button").AddComponent<ButtonFunctions>().OpenMenu_OrchardMenu();
        Steps(2);
        return orchard;
    }

    TreeStoreMenu BuildTreeStore()
    {
        // The tree item goes into the tier prefab and the tier into the stage, so the stage spawns
        // tiers and each tier spawns its trees.
        TreeStoreTreeLayoutItem tree = Add<TreeStoreTreeLayoutItem>("Store Tree", prefabs);
        Set(tree, "image", Add<Image>("Image", tree.transform));
        Set(tree, "treeName", Add<Localize>("Name", tree.transform));
        Set(tree, "treeNameDisplay", Add<TextMeshProUGUI>("Name Text", tree.transform));
        Set(tree, "price", Add<TextMeshProUGUI>("Price", tree.transform));
        Set(tree, "button", Btn("Buy", tree.transform));
        TreeStoreTierLayoutItem tier = Add<TreeStoreTierLayoutItem>("Tier", prefabs);
        Transform t = tier.transform;
        Set(tier, "tierNameParams", Add<LocalizationParamsManager>("Tier Name", t));
        Set(tier, "contentGroup", Rect("Content", t));
        Set(tier, "prefab", tree);
        Set(tier, "unlockButton", Btn("Unlock", t));
        Set(tier, "unlockTitle", Add<TextMeshProUGUI>("Unlock Title", t));
        Set(tier, "unlockPrice", Add<TextMeshProUGUI>("Unlock Price", t));
        Set(tier, "layoutGroup", t.gameObject.AddComponent<VerticalLayoutGroup>());
        Set(tier, "header", Add<Image>("Header", t));
        Set(tier, "tufts", new[] { Add<Image>("Tuft", t) });

        GameObject root = UI("Canvas - Tree Store");
        root.SetActive(false);
        TreeStoreMenu menu = root.AddComponent<TreeStoreMenu>();
        MenuStageTreeStore stage = Stage<MenuStageTreeStore>("Store", root.transform);
        Set(stage, "prefab", tier);
        Set(stage, "layout", Rect("Tiers", stage.transform));
        Set(stage, "frame", Rect("Frame", stage.transform));
        Set(menu, "firstStage", stage);
        root.SetActive(true);
        return menu;
    }

    static FruitTree TreePlantedSecondsAgo(int seconds)
    {
        // The planting date is a UTC time string the given number of seconds in the past, so
        // growth follows from elapsed time without waiting.
        return FruitTree.CreateInstance(AssetLoader.GetTreeDefinition("Basic Apple Tree"), DateTime.UtcNow.AddSeconds(-seconds).ToString());
    }

    /// <summary>
    /// Only active children are returned, because inactive ones are left out by default. Hidden
    /// pages and widgets are not counted.
    /// </summary>
    static T[] All<T>(Component under) where T : Component => under.GetComponentsInChildren<T>();

    /// <summary>
    /// Reads the text of a private TextMeshProUGUI field on the owner.
    /// </summary>
    static string Text(object owner, string field) => ((TextMeshProUGUI)Get(owner, field)).text;

    #endregion Scene building

    [Fact]
    public void J11_ShowOrchardAndGiveStarterTree()
    {
        OrchardMenu orchard = OpenOrchard();

        FruitTree[] slots = PlayerProfileHandler.GetPlayerProfile_TreeSlots();
        Assert.Single(slots);
        Assert.Equal("Basic Apple Tree", slots[0].GetDefinition().name);
        Assert.Equal("Basic Apple Tree", Saved().GetTreeSlots()[0].GetDefinition().name);

        Assert.True(UIHandler.IsMenuOpen_OrchardMenu());
        TreeLayoutItem page = Assert.Single(All<TreeLayoutItem>(orchard));
        Assert.Same(slots[0], page.GetFruitTree());
        Assert.Same(slots[0], orchard.GetChosenFruitTree());
        Assert.Contains("0/4", Text(page, "treeDetails"));
        Assert.Single(All<BuySlotLayoutItem>(orchard));
        Assert.Equal(2, All<OrchardSlotDot>(orchard).Length);
        Assert.NotNull(Find<TreeLayoutItem3D>());
        Assert.False(((GameObject)Get(badge, "root")).activeSelf);

        // A second opening keeps the one tree: the starter is only given to a player without one.
        orchard.GivePlayerTestDefaultsIfTheyDontHaveThem();
        Assert.Single(PlayerProfileHandler.GetPlayerProfile_Trees());

        // A dot the scene holds shows its slot's colour before the menu has set it.
        GameObject placed = new GameObject("Placed Dot", typeof(Image), typeof(LayoutElement));
        placed.transform.SetParent(new GameObject("Dots").transform);
        Set(placed.AddComponent<OrchardSlotDot>(), "normalColor", Color.green);
        // One step lets the dot apply its own normal colour.
        Steps(1);
        Assert.Equal(Color.green, placed.GetComponent<Image>().color);
    }

    [Fact]
    public void J12_GrowFruitOverTimeOrAtOnceForPremium()
    {
        SceneManager.SetInitialScene("MainMenu");
        // Planted 150 s ago on a 60 s tree: two fruit are grown and the third is 30 s along.
        FruitTree tree = TreePlantedSecondsAgo(150);
        PlayerProfileHandler.GivePlayerProfile_SlotAndTree(tree);
        // The ticker spawns fruit as steps pass. Two steps bring the tree to 2 fruit, and the
        // badge shows "2".
        Make<PassiveGameTicker>().gameObject.SetActive(true);
        BuildMainMenu();
        Steps(2);
        Assert.Equal(2, tree.GetNumberOfFruitOnTree());
        Assert.True(((GameObject)Get(badge, "root")).activeSelf);
        Assert.Equal("2", Text(badge, "number"));

        OrchardMenu orchard = BuildOrchard();
        Steps(1);
        new GameObject("Orchard Button").AddComponent<ButtonFunctions>().OpenMenu_OrchardMenu();
        Steps(3);
        // The 3D tree keeps one widget per fruit capacity: four.
        var widgets = (List<TreeLayoutItem3DFruit>)Get(Find<TreeLayoutItem3D>(), "fruitUIs");
        Assert.Equal(4, widgets.Count);
        // Time left is spawn time minus time since the last spawn. It was 60 − 30 = 30 when the
        // test started, and setup and steps can eat a few seconds, hence 20 to 30.
        ulong left = tree.GetFruitSpawnTime() - tree.GetDifferenceBetweenLastSpawnDateTimeAndNow();
        Assert.InRange(left, 20UL, 30UL);
        // The countdown may have been drawn a second before left was computed, so either left or
        // left + 1 is accepted.
        Assert.Contains(Text(widgets[2], "countDownText"), new[] { left, left + 1 }.Select(StringUtilities.GetShortenedTimeString));
        // Widgets 0 and 1 hold ripe fruit and show no countdown. Widget 2 grows the next fruit,
        // and widget 3, beyond it, is hidden.
        Assert.Equal("", Text(widgets[0], "countDownText"));
        Assert.False(widgets[3].gameObject.activeSelf);

        // Insta-grow: one more fruit now, for 10 premium.
        TreeLayoutItem page = Find<TreeLayoutItem>();
        Assert.True(page.GetInstaGrowButton().interactable);
        // The fruit goes from 2 to 3 and premium from 50 to 40, and the saved slot already shows
        // 3.
        page.InstaGrowButtonPressed();
        Assert.Equal(3, tree.GetNumberOfFruitOnTree());
        Assert.Equal(40, PlayerProfileHandler.GetPlayerProfile_Premium());
        Assert.Equal(3, Saved().GetTreeSlots()[0].GetNumberOfFruitOnTree());
    }

    [Fact]
    public void Growth_IsTimedBySpawnTimeAndCappedAtCapacity()
    {
        // 50 s is short of one 60 s spawn, so no fruit. 100000 s would be far more than four
        // spawns, but the count stops at the capacity of 4.
        FruitTree young = TreePlantedSecondsAgo(50), old = TreePlantedSecondsAgo(100000);
        young.CheckThenSpawnFruit();
        old.CheckThenSpawnFruit();
        Assert.Equal(0, young.GetNumberOfFruitOnTree());
        Assert.Equal(4, old.GetNumberOfFruitOnTree());
        Assert.True(old.IsTreeFull());

        // Time spent full is not banked: a fruit taken off starts a fresh 60 s.
        old.RemoveFruitFromTree();
        old.CheckThenSpawnFruit();
        Assert.Equal(3, old.GetNumberOfFruitOnTree());
        // Time since the last spawn restarts near zero, within 0 to 5 s, instead of keeping the
        // long wait.
        Assert.InRange(old.GetDifferenceBetweenLastSpawnDateTimeAndNow(), 0UL, 5UL);

        // A full tree cannot be insta-grown: the button goes off, so no premium is spent.
        FruitTree full = TreePlantedSecondsAgo(100000);
        full.CheckThenSpawnFruit();
        PlayerProfileHandler.GivePlayerProfile_SlotAndTree(full);
        // Opening the orchard keeps this full tree in the only slot, and the page checked is its
        // page.
        OpenOrchard();
        Steps(1);
        TreeLayoutItem page = Find<TreeLayoutItem>();
        Assert.True(page.GetFruitTree().IsTreeFull());
        Assert.False(page.GetInstaGrowButton().interactable);
    }

    [Fact]
    public void J13_UpgradeTree()
    {
        // Upgrading from level 1 to 2 spends the player's 50 money. Value goes from 10 to 15, so
        // the event reports 5, and the next upgrade costs 100.
        OrchardMenu orchard = OpenOrchard();
        TreeLayoutItem page = Find<TreeLayoutItem>();
        FruitTree tree = page.GetFruitTree();
        double gained = 0;
        FruitTree.TreeUpgradedAction onUpgraded = (quantity, speed) => gained = quantity;
        // OnTreeUpgraded is static. The handler is removed in finally, so a failing assert cannot
        // leave it attached for later tests.
        FruitTree.OnTreeUpgraded += onUpgraded;
        try
        {
            // Level 1: value 10, upgrade 50, and the new player has 50.
            Assert.Equal(10, tree.GetValue());
            Assert.Equal(50, tree.GetUpgradeCost());
            // One step lets the page refresh its buttons against the player's money.
            Steps(1);
            Assert.True(page.GetUpgradeButton().interactable);
            page.UpgradeButtonPressed();
        }
        finally
        {
            FruitTree.OnTreeUpgraded -= onUpgraded;
        }

        Assert.Equal(2, tree.GetUpgradeLevel());
        Assert.Equal(15, tree.GetValue());
        Assert.Equal(100, tree.GetUpgradeCost());
        Assert.Equal(5, gained);
        Assert.Equal(0, PlayerProfileHandler.GetPlayerProfile_Money());
        Assert.Equal(2, Saved().GetTreeSlots()[0].GetUpgradeLevel());

        // 100 is not affordable: the button goes off and a press changes nothing.
        Steps(1);
        Assert.False(page.GetUpgradeButton().interactable);
        page.UpgradeButtonPressed();
        Assert.Equal(2, tree.GetUpgradeLevel());
        Assert.Equal(0, PlayerProfileHandler.GetPlayerProfile_Money());
    }

    [Fact]
    public void J14_BuyTreeSlot()
    {
        // A slot costs 100 premium. The player goes from 50 to 150 and then pays back down to 50.
        // The new slot is empty, and the next one is offered at 500.
        OrchardMenu orchard = OpenOrchard();
        BuySlotLayoutItem buy = Find<BuySlotLayoutItem>();
        Button button = (Button)Get(buy, "button");
        // Slot 1 costs 100 premium on this mountain; a new player has 50.
        Steps(1);
        Assert.False(button.interactable);
        // While unaffordable, the cost text uses the insufficient-funds format.
        Assert.Equal(StringUtilities.FormatPremiumOutput_Insufficient(100), Text(buy, "costText"));

        PlayerProfileHandler.ChangePlayerProfile_Premium(100);
        Steps(1);
        Assert.True(button.interactable);
        buy.BuySlot();
        Steps(1);

        Assert.Equal(2, PlayerProfileHandler.GetPlayerProfile_TreeSlots().Length);
        // A null entry marks a bought slot with no tree.
        Assert.Null(PlayerProfileHandler.GetPlayerProfile_TreeSlots()[1]);
        Assert.Equal(50, PlayerProfileHandler.GetPlayerProfile_Premium());
        Assert.Equal(2, Saved().GetTreeSlots().Length);
        // The new slot shows a buy-tree page and the next slot is offered at 500.
        Assert.Single(All<BuyTreeLayoutItem>(orchard));
        BuySlotLayoutItem next = Assert.Single(All<BuySlotLayoutItem>(orchard));
        Assert.Equal(500, (int)Get(next, "m_Cost"));
        // Three dots: two slot pages plus the buy-slot page.
        Assert.Equal(3, All<OrchardSlotDot>(orchard).Length);
    }

    [Fact]
    public void J15_TreeStoreUnlockTiersAndReplaceTree()
    {
        OpenOrchard();
        // Cut-down opens the store for slot 0. Scrap of 600 covers unlocking tiers 1 and 2 and
        // ends at 0. Money of 50 + 9950 = 10000 buys the Ultimate Tree and ends at 0. Tier 2's
        // unlock appears only after tier 1 is unlocked.
        PromptHandler();
        Make<AchievementHandler>().gameObject.SetActive(true);
        GameServices.Init();
        TreeStoreMenu store = BuildTreeStore();
        PlayerProfileHandler.ChangePlayerProfile_Scrap(600);
        PlayerProfileHandler.ChangePlayerProfile_Money(9950);
        Steps(2);
        // Game services are initialised before the purchase, so the achievement progress below is
        // reported to them.
        Assert.True(GameServices.IsInitialized());

        // The tree page's cut-down button opens the store to replace slot 0.
        Find<TreeLayoutItem>().CutDownButtonPressed();
        Steps(1);
        TreeStoreTierLayoutItem[] tiers = All<TreeStoreTierLayoutItem>(store);
        // Three tiers. Before unlocking, only tier 0 lists a tree, tier 1 offers its unlock and
        // tier 2's unlock button is hidden.
        Assert.Equal(3, tiers.Length);
        Assert.Single(All<TreeStoreTreeLayoutItem>(tiers[0]));
        Assert.Empty(All<TreeStoreTreeLayoutItem>(tiers[1]));
        Assert.True(((Button)Get(tiers[1], "unlockButton")).interactable);
        Assert.False(((Button)Get(tiers[2], "unlockButton")).gameObject.activeSelf);

        tiers[1].Unlock();
        Steps(1);
        Assert.True(((Button)Get(tiers[2], "unlockButton")).interactable);
        tiers[2].Unlock();
        Steps(1);
        Assert.Equal(2, PlayerProfileHandler.GetPlayerProfile_TreeStoreTier());
        Assert.Equal(0, PlayerProfileHandler.GetPlayerProfile_Scrap());

        TreeStoreTreeLayoutItem ultimate = Assert.Single(All<TreeStoreTreeLayoutItem>(tiers[2]));
        Assert.Equal("Ultimate Tree", ultimate.GetTree().name);
        Click((Button)Get(ultimate, "button"));
        // Clicking a tree opens a confirmation prompt; the purchase happens only when it is
        // confirmed.
        OpenPrompt().ConfirmButtonPressed();
        Steps(1);

        FruitTree planted = PlayerProfileHandler.GetPlayerProfile_TreeSlots()[0];
        Assert.Equal("Ultimate Tree", planted.GetDefinition().name);
        // A tree bought from the store starts with one fruit.
        Assert.Equal(1, planted.GetNumberOfFruitOnTree());
        Assert.Equal(0, PlayerProfileHandler.GetPlayerProfile_Money());
        Assert.Equal(100, GameServices.GetAchievementProgressForTest(AchievementTypes.PlantTieredTree.ToString()));
        Assert.Equal(100, GameServices.GetAchievementProgressForTest(AchievementTypes.UltimateTree.ToString()));
        // The purchase closes both the store and the prompt, and the orchard page now shows the
        // new tree.
        Assert.False(store.IsOpen());
        Assert.Null(OpenPrompt());
        Assert.Same(planted, Find<TreeLayoutItem>().GetFruitTree());
        Steps(10);   // lets the signed-in cloud writes finish
        // isCloudSaving is false once the cloud writes started by the purchase have finished.
        Assert.False((bool)GetStatic(typeof(SavingHandler), "isCloudSaving"));
    }

    [Fact]
    public void TreeStore_UnaffordableOrCancelledBuysNothing()
    {
        PlayerProfileHandler.GivePlayerProfile_SlotAndTree(TreePlantedSecondsAgo(0));
        PlayerProfileHandler.GivePlayerProfile_TreeSlot();
        OrchardMenu orchard = OpenOrchard();
        PromptHandler();
        TreeStoreMenu store = BuildTreeStore();
        Steps(1);

        // Slot 1 is empty; its page opens the store. 50 money does not buy a 100 tree.
        Find<BuyTreeLayoutItem>().GoToStore();
        Steps(1);
        TreeStoreTierLayoutItem[] tiers = All<TreeStoreTierLayoutItem>(store);
        Assert.False(((Button)Get(tiers[1], "unlockButton")).interactable);
        Button buy = (Button)Get(All<TreeStoreTreeLayoutItem>(tiers[0])[0], "button");
        Assert.False(buy.interactable);
        Click(buy);
        Assert.Null(OpenPrompt());

        // With the money, a cancelled prompt still buys nothing; a confirmed one plants the tree.
        store.CloseMenu();
        PlayerProfileHandler.ChangePlayerProfile_Money(50);
        Steps(1);
        Find<BuyTreeLayoutItem>().GoToStore();
        Steps(1);
        buy = (Button)Get(All<TreeStoreTreeLayoutItem>(store)[0], "button");
        Click(buy);
        OpenPrompt().CancelButtonPressed();
        Steps(1);
        Assert.Null(PlayerProfileHandler.GetPlayerProfile_TreeSlots()[1]);
        Assert.Equal(100, PlayerProfileHandler.GetPlayerProfile_Money());

        Click(buy);
        OpenPrompt().ConfirmButtonPressed();
        Steps(1);
        Assert.Equal("Basic Apple Tree", PlayerProfileHandler.GetPlayerProfile_TreeSlots()[1].GetDefinition().name);
        Assert.Equal(1, PlayerProfileHandler.GetPlayerProfile_TreeSlots()[1].GetNumberOfFruitOnTree());
        Assert.Equal(0, PlayerProfileHandler.GetPlayerProfile_Money());
        Assert.Equal(2, All<TreeLayoutItem>(orchard).Length);
    }

    // Pulls a ripe fruit widget down past the snap distance and lets go, as a finger would.
    static void PullFruit(TreeLayoutItem3DFruit fruit)
    {
        // Each step lets the input handler read the touch state before the next drag call. The
        // finger moves from y 1000 to 400, 600 pixels down, and clearing the touches lifts it.
        var pointer = new PointerEventData(null);
        Input.SetTouches(new Touch { fingerId = 0, position = new Vector2(540f, 1000f), phase = TouchPhase.Began });
        Steps(1);
        fruit.OnBeginDrag(pointer);
        Input.SetTouches(new Touch { fingerId = 0, position = new Vector2(540f, 400f), phase = TouchPhase.Moved });
        Steps(1);
        fruit.OnEndDrag(pointer);
        Input.SetTouches();
        Steps(1);
    }

    OrchardMenu OrchardWithRipeFruit(out FruitTree tree)
    {
        // 130 s on a 60 s tree gives two ripe fruit, and CheckThenSpawnFruit places them before
        // the orchard opens.
        tree = TreePlantedSecondsAgo(130);
        tree.CheckThenSpawnFruit();
        PlayerProfileHandler.GivePlayerProfile_SlotAndTree(tree);
        // The input handler reads the drag touches, and the prompt handler serves the compost
        // confirmation.
        Make<InputHandler>().gameObject.SetActive(true);
        PromptHandler();
        OrchardMenu orchard = OpenOrchard();
        Steps(1);
        return orchard;
    }

    /// <summary>
    /// Reads the private fruitUIs list of the current 3D tree; the index is the fruit's position on
    /// the tree.
    /// </summary>
    static TreeLayoutItem3DFruit Widget(int index) => ((List<TreeLayoutItem3DFruit>)Get(Find<TreeLayoutItem3D>(), "fruitUIs"))[index];

    [Fact]
    public void J16_PickFruitDiscoverThenKeep()
    {
        // Tagged MainCamera, so Camera.main returns it while the fruit is pulled.
        new GameObject("Main Camera") { tag = "MainCamera" }.AddComponent<Camera>();
        OrchardMenu orchard = OrchardWithRipeFruit(out FruitTree tree);
        MenuStageFruitDiscovery discovery = orchard.GetComponentInChildren<MenuStageFruitDiscovery>(true);
        MenuStageKeepCompostFruitFromTree keep = orchard.GetComponentInChildren<MenuStageKeepCompostFruitFromTree>(true);
        // The scene's continue button leads from the discovery to the keep/compost choice.
        ((Button)Get(discovery, "continueButton")).onClick.AddListener(() => { discovery.CloseMenuStage(); keep.OpenMenuStage(); });

        // The tree's first fruit is its predetermined Red Apple, new to this player.
        PullFruit(Widget(1));
        // The chosen fruit is the one just pulled, worth 10, and it is already recorded as
        // discovered when the discovery stage opens.
        Fruit fruit = orchard.GetChosenFruit();
        Assert.Equal("Red Apple", fruit.GetDefinition().name);
        Assert.Equal(10, fruit.GetValue());
        Assert.True(discovery.IsOpen());
        Assert.True(PlayerProfileHandler.GetPlayerProfile_FruitStats().HasDiscoveredFruit(FruitTypes.Apple, "Red Apple"));
        Assert.Equal("FruitNames/FN_Red_Apple", ((Localize)Get(discovery, "fruitNameDisplay")).Term);

        // Going back from the discovery stage moves on to keep/compost instead of leaving the
        // orchard.
        orchard.GoBack();
        Assert.True(keep.IsOpen());
        Assert.False(discovery.IsOpen());
        keep.KeepFruit();
        // Keeping adds that same fruit object to the player's list and saves it. The tree goes
        // from 2 fruit to 1.
        Assert.Same(fruit, Assert.Single(PlayerProfileHandler.GetPlayerProfile_Fruit()));
        Assert.Equal(1, tree.GetNumberOfFruitOnTree());
        Assert.Equal(10, Assert.Single(Saved().GetFruitList()).GetValue());

        // The dragged fruit leaves the tree before the drag ends, so its slot grows again: the drag still ends.
        Input.SetTouches(new Touch { fingerId = 0, position = new Vector2(540f, 1000f), phase = TouchPhase.Began });
        Steps(1);
        Widget(0).OnBeginDrag(new PointerEventData(null));
        // The fruit is taken off while its widget is still being dragged.
        tree.RemoveFruitFromTree();
        Steps(1);
        Widget(0).OnEndDrag(new PointerEventData(null));
        Assert.False(Widget(0).GetIsInDrag());
    }

    [Fact]
    public void PickedRepeatFruit_SkipsDiscoveryAndCompostPaysOnce()
    {
        // Discovery counts each fruit once: Red Apple twice plus Golden Apple makes 2. Since Red
        // Apple is already known, the pulled fruit skips the discovery stage and the count stays
        // 2.
        FruitStatsProfile stats = PlayerProfileHandler.GetPlayerProfile_FruitStats();
        stats.UpdateFruitDiscovery(AssetLoader.GetFruitDefinition("Red Apple"));
        stats.UpdateFruitDiscovery(AssetLoader.GetFruitDefinition("Golden Apple"));
        stats.UpdateFruitDiscovery(AssetLoader.GetFruitDefinition("Red Apple"));
        Assert.Equal(2, stats.GetTotalFruitDiscovered());
        OrchardMenu orchard = OrchardWithRipeFruit(out FruitTree tree);
        MenuStageKeepCompostFruitFromTree keep = orchard.GetComponentInChildren<MenuStageKeepCompostFruitFromTree>(true);

        PullFruit(Widget(0));
        Assert.True(keep.IsOpen());
        Assert.False(orchard.GetComponentInChildren<MenuStageFruitDiscovery>(true).IsOpen());
        Assert.Equal(2, stats.GetTotalFruitDiscovered());
        Fruit fruit = orchard.GetChosenFruit();
        double pay = fruit.GetCompostValue();
        // Composting pays 10 times the fruit definition's value multiplier, and the stage shows
        // that amount with a "+".
        Assert.Equal(10 * fruit.GetDefinition().GetValueMultiplier(), pay);
        Assert.Equal("+" + StringUtilities.FormatMoneyOutput(pay), Text(keep, "compostValue"));

        // Back on this stage asks to compost; confirming pays once and returns to the trees.
        orchard.GoBack();
        OpenPrompt().ConfirmButtonPressed();
        Steps(1);
        // Confirming pays once (50 + pay), keeps no fruit, takes the tree from 2 to 1 and closes
        // the prompt.
        Assert.Equal(50 + pay, PlayerProfileHandler.GetPlayerProfile_Money());
        Assert.Equal(1, tree.GetNumberOfFruitOnTree());
        Assert.Empty(PlayerProfileHandler.GetPlayerProfile_Fruit());
        Assert.False(keep.IsOpen());
        Assert.Null(OpenPrompt());
        Assert.True(orchard.GetComponentInChildren<MenuStageOrchardTrees>(true).IsOpen());
    }

    MenuStageInventory BuildStash()
    {
        // The stash stage starts inactive under an active canvas root. It lists one fruit item per
        // stored fruit and shows the no-stash message when the list is empty.
        FruitLayoutItem item = Add<FruitLayoutItem>("Fruit Item", prefabs);
        Set(item, "fruitName", Add<TextMeshProUGUI>("Name", item.transform));
        Set(item, "fruitValue", Add<TextMeshProUGUI>("Value", item.transform));
        Set(item, "fruitImage", Add<Image>("Image", item.transform));
        Set(item, "compostValue", Add<TextMeshProUGUI>("Compost", item.transform));
        MenuStageInventory stash = Stage<MenuStageInventory>("Stash", UI("Canvas - Stash").transform);
        Set(stash, "layout", Rect("Layout", stash.transform));
        Set(stash, "fruitLayoutItem", item);
        Set(stash, "noStashMessage", UI("No Stash", stash.transform));
        return stash;
    }

    [Fact]
    public void J17_StashListsAndCompostsFruit()
    {
        // Items follow the order the fruit were given, so items[1] is the 120 Royal Banana.
        PlayerProfileHandler.GivePlayerProfile_Fruit(NewFruit("Red Apple", 30));
        PlayerProfileHandler.GivePlayerProfile_Fruit(NewFruit("Royal Banana", 120));
        MenuStageInventory stash = BuildStash();
        GameObject noStash = (GameObject)Get(stash, "noStashMessage");
        stash.OpenMenuStage();
        Steps(1);
        FruitLayoutItem[] items = All<FruitLayoutItem>(stash);
        Assert.Equal(2, items.Length);
        Assert.False(noStash.activeSelf);
        Assert.Contains(StringUtilities.FormatMoneyOutput(120), Text(items[1], "compostValue"));

        // Composting the banana pays 120: 50 + 120 = 170, saved. The list is rebuilt with only the
        // Red Apple.
        items[1].CompostButton();
        Steps(1);
        Assert.Equal(170, PlayerProfileHandler.GetPlayerProfile_Money());
        Assert.Equal("Red Apple", Assert.Single(All<FruitLayoutItem>(stash)).GetFruit().GetDefinition().name);
        Assert.Equal(170, Saved().GetMoney());

        // The Red Apple pays 30 (170 → 200), the list empties and the no-stash message appears.
        All<FruitLayoutItem>(stash)[0].CompostButton();
        Steps(1);
        Assert.Equal(200, PlayerProfileHandler.GetPlayerProfile_Money());
        Assert.Empty(All<FruitLayoutItem>(stash));
        Assert.True(noStash.activeSelf);
    }

    [Fact]
    public void J18_BrowseFruitodex()
    {
        // Red Apple is the only fruit discovered, and the apple stats are set before the menu is
        // built, so the group page shows them. The group button, fruit display and stat display
        // prefabs are built first, then the selection and group stages, and the Fruitodex is
        // opened through its button.
        FruitStatsProfile stats = PlayerProfileHandler.GetPlayerProfile_FruitStats();
        stats.UpdateFruitDiscovery(AssetLoader.GetFruitDefinition("Red Apple"));
        stats.GetStats(FruitTypes.Apple).metersTravelled = 1234f;
        stats.GetStats(FruitTypes.Apple).mountsUsed = 3;

        Fruitodex_FruitGroupButton groupButton = Add<Fruitodex_FruitGroupButton>("Group Button", prefabs);
        Transform b = groupButton.transform;
        groupButton.gameObject.AddComponent<Button>().targetGraphic = groupButton.gameObject.AddComponent<Image>();
        Set(groupButton, "fruitTypeImage", Add<Image>("Type Image", b));
        Set(groupButton, "knownFruitTypeText", Add<Localize>("Known", b));
        Set(groupButton, "knownFruitTypeTextDisplay", Add<TextMeshProUGUI>("Known Text", b));
        Set(groupButton, "unknownFruitTypeText", Add<Localize>("Unknown", b));
        Set(groupButton, "unknownFruitTypeTextDisplay", Add<TextMeshProUGUI>("Unknown Text", b));
        Set(groupButton, "fruitImagePrefab", Add<Image>("Fruit Image", prefabs));
        Set(groupButton, "fruitImageLayoutGroup", Rect("Fruit Images", b));
        Fruitodex_FruitDisplay fruitDisplay = Add<Fruitodex_FruitDisplay>("Fruit Display", prefabs);
        Set(fruitDisplay, "fruitDisplay", Add<Image>("Image", fruitDisplay.transform));
        Set(fruitDisplay, "nameDisplay", Add<Localize>("Name", fruitDisplay.transform));
        Fruitodex_StatDisplay statDisplay = Add<Fruitodex_StatDisplay>("Stat Display", prefabs);
        Set(statDisplay, "statNameDisplay", Add<Localize>("Name", statDisplay.transform));
        Set(statDisplay, "statDisplay", Add<TextMeshProUGUI>("Value", statDisplay.transform));

        GameObject root = UI("Canvas - Fruitodex");
        root.SetActive(false);
        FruitodexMenu menu = root.AddComponent<FruitodexMenu>();
        MenuStage_FruitGroupSelection selection = Stage<MenuStage_FruitGroupSelection>("Selection", root.transform);
        FruitGroupDisplayMenu group = Stage<FruitGroupDisplayMenu>("Group", root.transform);
        Transform g = group.transform;
        Set(group, "titleDisplay", Add<Localize>("Title", g));
        Set(group, "fruitDiscoveryCountDisplay", Add<TextMeshProUGUI>("Count", g));
        Set(group, "heroImageDisplay", Add<Image>("Hero", g));
        Set(group, "levelDisplay", Add<TextMeshProUGUI>("Level", g));
        Set(group, "fruitDisplaysParent", Rect("Fruit", g));
        Set(group, "fruitDisplayPrefab", fruitDisplay);
        Set(group, "fruitStatDisplaysParent", Rect("Stats", g));
        Set(group, "fruitStatDisplayPrefab", statDisplay);
        // Three challenge displayers, each with a slider. Set returns its target, so Select yields
        // the displayers themselves.
        Set(group, "challengeDisplayers", Enumerable.Range(0, 3).Select(i =>
            Set(Add<UI_SingleChallengeDisplayer>("Challenge " + i, g), "progressSlider", Add<Slider>("Slider", g))).ToArray());
        Set(selection, "buttonsParent", Rect("Buttons", selection.transform));
        Set(selection, "fruitGroupSelectButtonPrefab", groupButton);
        Set(selection, "groupDisplay", group);
        Set(selection, "totalCountTextParams", Add<LocalizationParamsManager>("Total", selection.transform));
        Set(menu, "firstStage", selection);
        root.SetActive(true);
        BuildMainMenu();
        Steps(1);

        new GameObject("Fruitodex Button").AddComponent<ButtonFunctions>().OpenMenu_Fruitodex();
        Steps(1);
        Fruitodex_FruitGroupButton[] buttons = All<Fruitodex_FruitGroupButton>(selection);
        // One button per FruitTypes value, indexed by the value's integer.
        Assert.Equal(Enum.GetValues(typeof(FruitTypes)).Length, buttons.Length);
        // With one fruit discovered, the total counter's NUM parameter reads "1 / 4".
        Assert.Equal("1 / 4", ((LocalizationParamsManager)Get(selection, "totalCountTextParams")).GetParameterValue("NUM"));
        Button apple = buttons[(int)FruitTypes.Apple].GetComponent<Button>();
        Assert.True(apple.interactable);
        // No banana has been discovered, so its group button is off.
        Assert.False(buttons[(int)FruitTypes.Banana].GetComponent<Button>().interactable);

        // Click respects interactable; the apple group opens and the selection stage closes.
        Click(apple);
        Steps(1);
        Assert.True(group.IsOpen());
        Assert.False(selection.IsOpen());
        // One of the apple group's two fruit is known. The unknown one shows the UnknownType term
        // instead of a name.
        Assert.Equal("1/2", Text(group, "fruitDiscoveryCountDisplay"));
        Fruitodex_FruitDisplay[] fruit = All<Fruitodex_FruitDisplay>(group);
        Assert.Equal(new[] { "FruitNames/FN_Red_Apple", "FruitTypes/UnknownType" }, fruit.Select(f => ((Localize)Get(f, "nameDisplay")).Term));
        Fruitodex_StatDisplay[] shown = All<Fruitodex_StatDisplay>(group);
        // Three stats are shown. The first is the metres travelled in distance format, and the
        // third is the 3 mounts used.
        Assert.Equal(3, shown.Length);
        Assert.Equal(StringUtilities.FormatDistanceOutput(1234f), Text(shown[0], "statDisplay"));
        Assert.Equal("3", Text(shown[2], "statDisplay"));

        // A selection stage without its counter still opens.
        Set(selection, "totalCountTextParams", null);
        selection.OpenMenuStage();
        Assert.True(selection.IsOpen());
    }
}
