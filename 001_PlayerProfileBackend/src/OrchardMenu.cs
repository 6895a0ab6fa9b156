/*
 * Shows the player's orchard as a row of pages, one per tree slot, and lets them page through it
 * and pick fruit. layoutItems and orchardSlotDots are parallel lists indexed by slot. A planted
 * slot gets a tree page plus a 3D model under a shared scene root, and an empty slot gets a
 * buy-tree page. An index equal to the slot count gets a buy-slot page while capacity remains.
 * layoutItemsIndex marks the page on screen; the arrow methods shift every page, refresh dots and
 * the chosen tree. RequestCreateLayoutItems rebuilds only indexes that no longer match.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;
public class OrchardMenu : Menu
{
    /// <summary>
    /// Tree definition loaded to give a starting tree when the profile holds none.
    /// </summary>
    private const string STARTING_TREE_DEFINITION_NAME = "Basic Apple Tree";
    public const int INSTA_GROW_PRICE = 10;
    [SerializeField] private GameObject layoutItemGroup;
    [SerializeField] private GameObject treesFrame;
    [SerializeField] private TreeLayoutItem treeLayoutItemPrefab;
    [SerializeField] private TreeLayoutItem3D treeLayoutItem3DPrefab;
    private Transform sceneMenuRoot;
    [SerializeField] private BuySlotLayoutItem buySlotLayoutItemPrefab;
    [SerializeField] private BuyTreeLayoutItem buyTreeLayoutItemPrefab;
    /// <summary>
    /// Index of the page on screen, valid for both layoutItems and orchardSlotDots; new pages are
    /// placed relative to it.
    /// </summary>
    private int layoutItemsIndex;
    private FruitTree chosenFruitTree;
    private Fruit chosenFruit;
    private CanvasScaler scaler;
    /// <summary>
    /// Canvas reference width, so each page sits one reference screen width from its neighbour;
    /// with 1080 the page two ahead of the current one starts 2160 units to the right.
    /// </summary>
    private float layoutItemOffset;
    private List<GameObject> layoutItems = new List<GameObject>();
    [SerializeField] private OrchardSlotDot orchardSlotDotPrefab;
    [SerializeField] private RectTransform orchardSlotDotsLayoutGroup;
    /// <summary>
    /// World-space spacing of the 3D tree models, the counterpart of layoutItemOffset.
    /// </summary>
    private float treeLayoutItem3DOffset = 30.0f;
    private List<OrchardSlotDot> orchardSlotDots = new List<OrchardSlotDot>();
    /// <summary>
    /// Cleared by CloseSceneOrchardMenu so that close does not reopen the main menu; nothing here
    /// sets it back to true.
    /// </summary>
    private bool openMainMenuOnClose = true;
    private UI_SwipeHandler swipeHandler;
    public delegate void FruitPickAction();
    /// <summary>
    /// Raised by PickFruit after the picked fruit's value is set.
    /// </summary>
    public static event OrchardMenu.FruitPickAction OnFruitPicked;
    private void OnEnable()
    {
        // A profile with no trees is given one before any pages are built. includeInactive true
        // finds the swipe handler even on a disabled child.
        this.GivePlayerTestDefaultsIfTheyDontHaveThem();
        this.swipeHandler = this.GetComponentInChildren<UI_SwipeHandler>(true);
    }
    protected override void Awake()
    {
        base.Awake();
        this.scaler = this.GetComponentInChildren<CanvasScaler>(true);
        this.layoutItemOffset = this.scaler.referenceResolution.x;
    }
    public override void OpenMenu()
    {
        base.OpenMenu();
        // The mountain scene is hidden while the orchard is open and shown again in CloseMenu.
        MountainVisuals.SetMountainVisualsActive(false);
    }
    public override void CloseMenu()
    {
        base.CloseMenu();
        if (this.openMainMenuOnClose)
        {
            UIHandler.OpenMenu_MainMenu();
        }
        MountainVisuals.SetMountainVisualsActive(true);
    }
    public void SetChosenFruitTree(FruitTree fruitTree)
    {
        this.chosenFruitTree = fruitTree;
    }
    public FruitTree GetChosenFruitTree()
    {
        return this.chosenFruitTree;
    }
    public void ContinueToFruitPickedMenus(Fruit fruit)
    {
        this.chosenFruit = fruit;
        this.stages[0].CloseMenuStage();
        // Discovery is keyed by fruit type and definition name. A first-time fruit is recorded and
        // opens stage 1, and a Legendary one also queues a rating prompt. A repeat opens stage 2
        // and plays the character's fruitPicked sound if it has audio.
        if (!PlayerProfileHandler.GetPlayerProfile_FruitStats().HasDiscoveredFruit(fruit.GetDefinition().GetFruitType(), fruit.GetDefinition().name))
        {
            PlayerProfileHandler.GetPlayerProfile_FruitStats().UpdateFruitDiscovery(fruit.GetDefinition());
            if (fruit.GetDefinition().GetFruitRarity() == FruitRarity.Legendary)
            {
                RatingHandler.QueueRatingAsk();
            }
            this.stages[1].OpenMenuStage();
        }
        else
        {
            this.stages[2].OpenMenuStage();
            if (fruit.GetDefinition().GetCharacterDefinition().GetAudioDefinition() != null)
            {
                CharacterAudioDefinition audioDefinition = fruit.GetDefinition().GetCharacterDefinition().GetAudioDefinition();
                AudioManager.PlaySound(audioDefinition.fruitPicked);
            }
        }
    }
    public Fruit GetChosenFruit()
    {
        return this.chosenFruit;
    }
    public void SetOpenMainMenuOnClose(bool value)
    {
        this.openMainMenuOnClose = value;
    }
    /// <summary>
    /// Closes the orchard from other code without opening the main menu; does nothing when
    /// UIHandler has no orchard menu.
    /// </summary>
    public static void CloseSceneOrchardMenu()
    {
        OrchardMenu orchardMenu = UIHandler.GetOrchardMenu();
        if (orchardMenu != null)
        {
            orchardMenu.SetOpenMainMenuOnClose(false);
            orchardMenu.CloseMenu();
        }
    }
    public static TreeLayoutItem GetCurrentTreeLayoutItem()
    {
        if (UIHandler.GetOrchardMenu() != null)
        {
            // Yields null for a buy-tree or buy-slot page, since only tree pages carry
            // TreeLayoutItem.
            return UIHandler.GetOrchardMenu().layoutItems[UIHandler.GetOrchardMenu().GetCurrentLayoutItemIndex()].GetComponent<TreeLayoutItem>();
        }
        return null;
    }
    public static GameObject GetTreesFrame()
    {
        if (UIHandler.GetOrchardMenu() != null)
        {
            return UIHandler.GetOrchardMenu().treesFrame;
        }
        return null;
    }
    public static void SetSwipingEnabled(bool state)
    {
        // Unity's bool conversion also skips a swipe handler that has been destroyed.
        if (UIHandler.GetOrchardMenu() != null && UIHandler.GetOrchardMenu().swipeHandler)
        {
            if (state)
                UIHandler.GetOrchardMenu().swipeHandler.EnableSwiping();
            else
                UIHandler.GetOrchardMenu().swipeHandler.DisableSwiping();
        }
    }
    public int GetCurrentLayoutItemIndex()
    {
        return this.layoutItemsIndex;
    }
    public void RequestCreateLayoutItems()
    {
        this.CreateLayoutItems(this.CheckWhichLayoutItemsNeedUpdating());
    }
    /// <summary>
    /// Lists page indexes that no longer match the profile. For index i below the slot count, a
    /// planted slot needs a TreeLayoutItem holding that same tree and an empty slot needs a
    /// BuyTreeLayoutItem. The index equal to the slot count needs a BuySlotLayoutItem. An empty
    /// page list yields an empty result, which CreateLayoutItems handles as a full build.
    /// </summary>
    private List<int> CheckWhichLayoutItemsNeedUpdating()
    {
        List<int> indexesToUpdate = new List<int>();
        FruitTree[] playerProfile_TreeSlots = PlayerProfileHandler.GetPlayerProfile_TreeSlots();
        if (this.layoutItems != null && this.layoutItems.Count > 0)
        {
            for (int i = 0; i < this.layoutItems.Count; i++)
            {
                if (i < playerProfile_TreeSlots.Length)
                {
                    if (playerProfile_TreeSlots[i] != null)
                    {
                        TreeLayoutItem treeLayoutItem = this.layoutItems[i].GetComponent<TreeLayoutItem>();
                        if (treeLayoutItem == null || treeLayoutItem.GetFruitTree() != playerProfile_TreeSlots[i])
                        {
                            indexesToUpdate.Add(i);
                        }
                    }
                    else if (!this.layoutItems[i].GetComponent<BuyTreeLayoutItem>())
                    {
                        indexesToUpdate.Add(i);
                    }
                }
                else if (i == playerProfile_TreeSlots.Length && !this.layoutItems[i].GetComponent<BuySlotLayoutItem>())
                {
                    indexesToUpdate.Add(i);
                }
            }
            // A missing buy-slot page is requested when capacity remains and the list is not
            // exactly slot count plus one long. Example: pages are [tree A, buy-slot]. After a
            // slot purchase the slots are [A, empty] with capacity 4, so index 1 fails the
            // buy-tree test and index 2 is added here, giving [1, 2].
            if (playerProfile_TreeSlots.Length < PlayerProfileHandler.GetPlayerProfile_Mountain().GetTreeSlotCapacity() && this.layoutItems.Count - 1 != playerProfile_TreeSlots.Length)
            {
                indexesToUpdate.Add(playerProfile_TreeSlots.Length);
            }
            return indexesToUpdate;
        }
        return indexesToUpdate;
    }
    public Fruit PickFruit()
    {
        // Precondition: a tree must be chosen; on a buy page the chosen tree is null.
        FruitTree chosenFruitTree = this.GetChosenFruitTree();
        Fruit randomFruitFromTreePool = chosenFruitTree.GetRandomFruitFromTreePool();
        // The fruit's value is the tree's value times the fruit definition's multiplier, e.g. 10 ×
        // 3 = 30.
        randomFruitFromTreePool.SetValue(chosenFruitTree.GetValue() * randomFruitFromTreePool.GetDefinition().GetValueMultiplier());
        if (OnFruitPicked != null)
            OnFruitPicked();
        return randomFruitFromTreePool;
    }
    private void CreateLayoutItem(int i, FruitTree[] slots)
    {
        // Pages are placed relative to the current page. With layoutItemsIndex 1 and i 3 the
        // offset is 2, so the UI page moves 2 × layoutItemOffset right and its 3D model sits at x
        // 60.
        int pageOffset = i - this.layoutItemsIndex;
        if (i == slots.Length)
        {
            MountainDefinition playerProfile_Mountain = PlayerProfileHandler.GetPlayerProfile_Mountain();
            // At full capacity no buy-slot page exists, so the list ends at the last tree slot.
            if (slots.Length >= playerProfile_Mountain.GetTreeSlotCapacity())
            {
                return;
            }
            BuySlotLayoutItem buySlotLayoutItem = UnityEngine.Object.Instantiate<BuySlotLayoutItem>(this.buySlotLayoutItemPrefab, this.layoutItemGroup.transform, false);
            RectTransform rectTransform = (RectTransform)buySlotLayoutItem.transform;
            buySlotLayoutItem.SetCost(playerProfile_Mountain.GetTreeSlotPriceAtIndex(i), i);
            rectTransform.anchoredPosition += new Vector2(this.layoutItemOffset * pageOffset, 0f);
            // Inserting at i keeps list position equal to slot index, which holds when indexes are
            // processed in ascending order.
            this.layoutItems.Insert(i, buySlotLayoutItem.gameObject);
            OrchardSlotDot orchardSlotDot = UnityEngine.Object.Instantiate<OrchardSlotDot>(this.orchardSlotDotPrefab, this.orchardSlotDotsLayoutGroup, false);
            this.orchardSlotDots.Insert(i, orchardSlotDot);
            orchardSlotDot.SetPlus();
        }
        else if (slots[i] != null && slots[i].GetDefinition() != null)
        {
            TreeLayoutItem treeLayoutItem = UnityEngine.Object.Instantiate<TreeLayoutItem>(this.treeLayoutItemPrefab, this.layoutItemGroup.transform, false);
            RectTransform rectTransform = (RectTransform)treeLayoutItem.transform;
            rectTransform.anchoredPosition += new Vector2(this.layoutItemOffset * pageOffset, 0f);
            // The shared 3D root is made once, at the tree models' height of 300, and handed to
            // the swipe handler so the models follow swipes.
            if (this.sceneMenuRoot == null)
            {
                this.sceneMenuRoot = new GameObject("3D Tree Menu Root").transform;
                this.sceneMenuRoot.position = new Vector3(0f, 300f, 0f);
                if (this.swipeHandler)
                {
                    this.swipeHandler.SetSceneObjectToFollowSwipe(this.sceneMenuRoot.gameObject);
                }
            }
            TreeLayoutItem3D treeLayoutItem3D = UnityEngine.Object.Instantiate<TreeLayoutItem3D>(this.treeLayoutItem3DPrefab, new Vector3(this.treeLayoutItem3DOffset * pageOffset, 300f, 0f), this.treeLayoutItem3DPrefab.transform.rotation, this.sceneMenuRoot);
            treeLayoutItem3D.SetTree(slots[i]);
            treeLayoutItem.SetLayoutItem3D(treeLayoutItem3D);
            this.layoutItems.Insert(i, treeLayoutItem.gameObject);
            treeLayoutItem.SetFruitTree(slots[i]);
            treeLayoutItem.SetTreeSlotIndex(i);
            OrchardSlotDot orchardSlotDot = UnityEngine.Object.Instantiate<OrchardSlotDot>(this.orchardSlotDotPrefab, this.orchardSlotDotsLayoutGroup, false);
            this.orchardSlotDots.Insert(i, orchardSlotDot);
            if (i == this.layoutItemsIndex)
                orchardSlotDot.SetFilled();
            else
                orchardSlotDot.SetHollow();
        }
        else
        {
            BuyTreeLayoutItem buyTreeLayoutItem = UnityEngine.Object.Instantiate<BuyTreeLayoutItem>(this.buyTreeLayoutItemPrefab, this.layoutItemGroup.transform, false);
            RectTransform rectTransform = (RectTransform)buyTreeLayoutItem.transform;
            rectTransform.anchoredPosition += new Vector2(this.layoutItemOffset * pageOffset, 0f);
            buyTreeLayoutItem.SetTreeSlotIndex(i);
            this.layoutItems.Insert(i, buyTreeLayoutItem.gameObject);
            // An empty slot still shows a 3D model, drawn as an outline.
            TreeLayoutItem3D treeLayoutItem3D = UnityEngine.Object.Instantiate<TreeLayoutItem3D>(this.treeLayoutItem3DPrefab, new Vector3(this.treeLayoutItem3DOffset * pageOffset, 300f, 0f), this.treeLayoutItem3DPrefab.transform.rotation, this.sceneMenuRoot);
            treeLayoutItem3D.SetOutline();
            buyTreeLayoutItem.SetLayoutItem3D(treeLayoutItem3D);
            OrchardSlotDot orchardSlotDot = UnityEngine.Object.Instantiate<OrchardSlotDot>(this.orchardSlotDotPrefab, this.orchardSlotDotsLayoutGroup, false);
            this.orchardSlotDots.Insert(i, orchardSlotDot);
            if (i == this.layoutItemsIndex)
                orchardSlotDot.SetFilled();
            else
                orchardSlotDot.SetHollow();
        }
    }
    /// <summary>
    /// Rebuilds every page when layoutItemsIndex is out of range, which includes an empty list.
    /// Otherwise it destroys and recreates only the listed indexes in place. Continuing the
    /// example, [1, 2] on [A, buy-slot]: index 1 is removed and recreated as a buy-tree page. Index
    /// 2 is past the list end, so nothing is removed and a buy-slot page is appended, giving [A,
    /// buy-tree, buy-slot].
    /// </summary>
    private void CreateLayoutItems(List<int> indexesToUpdate)
    {
        this.GivePlayerTestDefaultsIfTheyDontHaveThem();
        FruitTree[] playerProfile_TreeSlots = PlayerProfileHandler.GetPlayerProfile_TreeSlots();
        // An index at or past the list end means state went stale, so everything is rebuilt from
        // page 0.
        if (this.layoutItemsIndex >= this.layoutItems.Count)
        {
            this.layoutItemsIndex = 0;
            this.DestroyLayoutItems();
            // Looping to the slot count inclusive covers the buy-slot index; CreateLayoutItem
            // skips it at full capacity.
            for (int i = 0; i < playerProfile_TreeSlots.Length + 1; i++)
            {
                this.CreateLayoutItem(i, playerProfile_TreeSlots);
            }
        }
        else if (indexesToUpdate.Count > 0)
        {
            foreach (int index in indexesToUpdate)
            {
                if (index < this.layoutItems.Count)
                {
                    UnityEngine.Object.Destroy(this.layoutItems[index]);
                    this.layoutItems.RemoveAt(index);
                }
                if (index < this.orchardSlotDots.Count)
                {
                    UnityEngine.Object.Destroy(this.orchardSlotDots[index].gameObject);
                    this.orchardSlotDots.RemoveAt(index);
                }
                this.CreateLayoutItem(index, playerProfile_TreeSlots);
            }
        }
        else if (this.layoutItems == null || this.layoutItems.Count == 0)
        {
            for (int j = 0; j < playerProfile_TreeSlots.Length + 1; j++)
            {
                this.CreateLayoutItem(j, playerProfile_TreeSlots);
            }
        }
        this.SortOrchardDots();
        // Requires a non-empty page list; on a buy page the previously chosen tree is left in
        // place.
        TreeLayoutItem treeLayoutItem = this.layoutItems[this.layoutItemsIndex].GetComponent<TreeLayoutItem>();
        if (treeLayoutItem != null)
        {
            this.SetChosenFruitTree(treeLayoutItem.GetFruitTree());
        }
    }
    /// <summary>
    /// New dots are appended last in the layout group even when inserted mid-list, so hierarchy
    /// order is reset to list order.
    /// </summary>
    private void SortOrchardDots()
    {
        for (int i = 0; i < this.orchardSlotDots.Count; i++)
        {
            this.orchardSlotDots[i].transform.SetSiblingIndex(i);
        }
    }
    /// <summary>
    /// Destroy takes effect at frame end, while the lists are replaced at once so later calls see
    /// them empty.
    /// </summary>
    public void DestroyLayoutItems()
    {
        foreach (GameObject layoutItem in this.layoutItems)
        {
            UnityEngine.Object.Destroy(layoutItem.gameObject);
        }
        this.layoutItems = new List<GameObject>();
        foreach (OrchardSlotDot orchardSlotDot in this.orchardSlotDots)
        {
            UnityEngine.Object.Destroy(orchardSlotDot.gameObject);
        }
        this.orchardSlotDots = new List<OrchardSlotDot>();
    }
    /// <summary>
    /// With no trees, the starting tree goes into slot 0 if a slot exists and is empty; otherwise a
    /// new slot is granted along with the tree.
    /// </summary>
    public void GivePlayerTestDefaultsIfTheyDontHaveThem()
    {
        if (PlayerProfileHandler.GetPlayerProfile_Trees().Count <= 0)
        {
            UnityEngine.Debug.Log("Player does not have any trees.  Giving them starting tree.");
            FruitTree[] playerProfile_TreeSlots = PlayerProfileHandler.GetPlayerProfile_TreeSlots();
            if (playerProfile_TreeSlots.Length > 0 && playerProfile_TreeSlots[0] == null)
            {
                PlayerProfileHandler.GivePlayerProfile_TreeAtSlot(FruitTree.CreateInstance(AssetLoader.GetTreeDefinition(STARTING_TREE_DEFINITION_NAME), DateTimeUtilities.GetDateTime()), 0);
            }
            else
            {
                PlayerProfileHandler.GivePlayerProfile_SlotAndTree(FruitTree.CreateInstance(AssetLoader.GetTreeDefinition(STARTING_TREE_DEFINITION_NAME), DateTimeUtilities.GetDateTime()));
            }
        }
    }
    public bool CanMoveRight()
    {
        // The buy-slot page counts as a page, so the player can scroll onto it.
        return this.layoutItems.Count > 0 && this.layoutItems.Count - 1 > this.layoutItemsIndex;
    }
    public void RightArrowButton()
    {
        if (this.CanMoveRight())
        {
            // Direction -1 moves every page left one slot, bringing the right neighbour into view
            // before the index follows.
            this.MoveLayouts(-1, 1);
            this.layoutItemsIndex++;
            this.UpdateDots();
            TreeLayoutItem treeLayoutItem = this.layoutItems[this.layoutItemsIndex].GetComponent<TreeLayoutItem>();
            if (treeLayoutItem != null)
            {
                this.SetChosenFruitTree(treeLayoutItem.GetFruitTree());
                return;
            }
            this.SetChosenFruitTree(null);
        }
    }
    public bool CanMoveLeft()
    {
        return this.layoutItems.Count > 0 && this.layoutItemsIndex > 0;
    }
    public void LeftArrowButton()
    {
        if (this.CanMoveLeft())
        {
            this.MoveLayouts(1, 1);
            this.layoutItemsIndex--;
            this.UpdateDots();
            TreeLayoutItem treeLayoutItem = this.layoutItems[this.layoutItemsIndex].GetComponent<TreeLayoutItem>();
            if (treeLayoutItem != null)
            {
                this.SetChosenFruitTree(treeLayoutItem.GetFruitTree());
                return;
            }
            this.SetChosenFruitTree(null);
        }
    }
    /// <summary>
    /// Each page must carry an ILayoutItemMoveable component; direction 0 moves nothing.
    /// </summary>
    private void MoveLayouts(int direction, int slots)
    {
        for (int i = 0; i < this.layoutItems.Count; i++)
        {
            if (direction < 0)
            {
                this.layoutItems[i].GetComponent<ILayoutItemMoveable>().MoveLeft(slots);
            }
            else if (direction > 0)
            {
                this.layoutItems[i].GetComponent<ILayoutItemMoveable>().MoveRight(slots);
            }
        }
    }
    /// <summary>
    /// The current page's dot is filled, even on the buy-slot page. Otherwise the first buy-slot
    /// page gets a plus and all other dots are hollow. With pages [A, B, buy-slot], index 0 gives
    /// filled, hollow, plus; index 2 gives hollow, hollow, filled.
    /// </summary>
    private void UpdateDots()
    {
        int buySlotIndex = -1;
        for (int i = 0; i < this.layoutItems.Count; i++)
        {
            if (this.layoutItems[i].GetComponent<BuySlotLayoutItem>())
            {
                buySlotIndex = i;
                break;
            }
        }
        for (int j = 0; j < this.orchardSlotDots.Count; j++)
        {
            if (j == this.layoutItemsIndex)
                this.orchardSlotDots[j].SetFilled();
            else if (j == buySlotIndex)
                this.orchardSlotDots[j].SetPlus();
            else
                this.orchardSlotDots[j].SetHollow();
        }
    }
}
