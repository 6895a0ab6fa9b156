/*
 * Drives one orchard card in a horizontally sliding row of tree slots. It shows a tree's level,
 * fruit value and fruit count, and each frame it compares the player's balances with the prices to
 * enable the upgrade and insta-grow buttons, spending currency when they are pressed. SetFruitTree
 * fills a card, and SetLayoutItem3D can pair it with a 3D tree item. MoveLeft and MoveRight shift
 * both by whole slots, and destroying the card destroys that 3D item as well. Moves rely on Start
 * having run, because Start sets the slot width and resets the target to the current position.
 */
using UnityEngine;
using UnityEngine.UI;

using TMPro;
using I2.Loc;

public class TreeLayoutItem : MonoBehaviour, ILayoutItemMoveable
{
    private RectTransform rt;
    private CanvasScaler scaler;

    [SerializeField] private Localize treeName;
    [SerializeField] private TextMeshProUGUI treeDetails;
    [SerializeField] private UnityEngine.UI.Button instaGrowButton;
    [SerializeField] private TextMeshProUGUI instaGrowTitle;
    [SerializeField] private TextMeshProUGUI instaGrowCost;
    [SerializeField] private UnityEngine.UI.Button upgradeButton;
    [SerializeField] private TextMeshProUGUI upgradeButtonTitle;
    [SerializeField] private TextMeshProUGUI upgradeButtonCost;
    [SerializeField] private Material glintEffect;
    [SerializeField] private UnityEngine.UI.Button cutDownButton;

    private TreeLayoutItem3D layoutItem3D;
    private FruitTree m_FruitTree;

    private bool moveLayout = false;
    private float moveAmount;
    private Vector2 moveTarget = Vector2.zero;
    private float speed = 10f;

    /// <summary>
    /// Stays -1 until SetTreeSlotIndex is called, and the cut-down button passes it as is to the
    /// tree store menu.
    /// </summary>
    private int treeSlotIndex = -1;

    private void Start()
    {
        rt = (RectTransform)transform;
        scaler = GetComponentInParent<CanvasScaler>();
        // One slot equals the canvas reference width, so MoveLeft(2) with a 1080-wide reference
        // moves the target 2160 units left.
        moveAmount = scaler.referenceResolution.x;
        moveTarget = rt.anchoredPosition;
    }

    private void OnDestroy()
    {
        // The card owns its paired 3D item, so that item's GameObject is removed along with the
        // card.
        if (layoutItem3D != null)
            Destroy(layoutItem3D.gameObject);
    }

    public void SetTreeSlotIndex(int index)
    {
        treeSlotIndex = index;
    }

    public void SetLayoutItem3D(TreeLayoutItem3D tree)
    {
        layoutItem3D = tree;
    }

    public void SetFruitTree(FruitTree fruitTree)
    {
        m_FruitTree = fruitTree;
        // The labels are filled here so the card reads correctly before its first Update, which
        // then keeps the upgrade cost and insta-grow price current.
        treeName.SetTerm(m_FruitTree.GetDefinition().GetLocalizationKey());
        upgradeButtonCost.text = StringUtilities.FormatMoneyOutput(m_FruitTree.GetUpgradeCost());
        instaGrowCost.text = StringUtilities.FormatPremiumOutput(OrchardMenu.INSTA_GROW_PRICE);
    }

    public FruitTree GetFruitTree()
    {
        return m_FruitTree;
    }

    public void UpgradeButtonPressed()
    {
        m_FruitTree.Upgrade();
        // The label is refreshed at once because Upgrade changes the cost, and analytics is sent
        // only after the upgrade call.
        upgradeButtonCost.text = StringUtilities.FormatMoneyOutput(m_FruitTree.GetUpgradeCost());

        AnalyticsHandler.Orchard_UpgradeTree(m_FruitTree);
    }

    public void InstaGrowButtonPressed()
    {
        // Nothing here checks the balance or capacity; the button is only interactable when Update
        // found enough premium and a tree that is not full. Premium is deducted after the grow,
        // and analytics is skipped while the tutorial runs.
        m_FruitTree.InstaGrow();

        // Analytics receives the 10 premium spent.
        int premiumCurrencySpent = OrchardMenu.INSTA_GROW_PRICE;
        PlayerProfileHandler.ChangePlayerProfile_Premium(-OrchardMenu.INSTA_GROW_PRICE);
        if (!TutorialHandler.IsInTutorial())
            AnalyticsHandler.Orchard_Instagrow(premiumCurrencySpent);
    }

    public void CutDownButtonPressed()
    {
        UIHandler.OpenMenu_TreeStoreMenu(treeSlotIndex, true);
    }

    public UnityEngine.UI.Button GetUpgradeButton()
    {
        return upgradeButton;
    }

    public UnityEngine.UI.Button GetInstaGrowButton()
    {
        return instaGrowButton;
    }

    void Update()
    {
        if (m_FruitTree != null)
        {
            // For a level-3 tree holding 4 fruit against a capacity of 6 at that level, this reads
            // level 3, the formatted value, then 4/6. It is rebuilt every frame so it tracks
            // growth and upgrades.
            treeDetails.text = "<sprite name=\"treelevel\">" + m_FruitTree.GetUpgradeLevel() + "    <sprite name=\"fruitvalue\">" +
                StringUtilities.FormatMoneyOutputWithoutIcon(m_FruitTree.GetValue()) + "    <sprite name=\"fruit\">" +
                m_FruitTree.GetNumberOfFruitOnTree() + "/" + m_FruitTree.GetDefinition().GetCurrentFruitCapacity(m_FruitTree.GetUpgradeLevel());

            // The assignment both sets interactable and supplies the branch condition, so the
            // button state and its styling always agree.
            if (upgradeButton.interactable = (PlayerProfileHandler.GetPlayerProfile_Money() >= m_FruitTree.GetUpgradeCost()))
            {
                StringUtilities.ClearTMProColor(upgradeButtonTitle);
                upgradeButtonCost.text = StringUtilities.FormatMoneyOutput(m_FruitTree.GetUpgradeCost());
                // The glint material is assigned only when it differs, which avoids a material
                // write every frame.
                if (glintEffect != null && upgradeButton.image.material != glintEffect)
                {
                    upgradeButton.image.material = glintEffect;
                }
            }
            else
            {
                StringUtilities.FormatNotInteractable(upgradeButtonTitle);
                upgradeButtonCost.text = StringUtilities.FormatMoneyOutput_Insufficient(m_FruitTree.GetUpgradeCost());
                if (upgradeButton.image.material != null)
                {
                    upgradeButton.image.material = null;
                }
            }

            bool hasEnoughPremiumCurrency = PlayerProfileHandler.GetPlayerProfile_Premium() >= OrchardMenu.INSTA_GROW_PRICE;
            // Insta-grow needs both enough premium and room on the tree for another fruit.
            bool canInstaGrow = hasEnoughPremiumCurrency && !m_FruitTree.IsTreeFull();
            instaGrowButton.interactable = canInstaGrow;
            if (canInstaGrow)
            {
                StringUtilities.ClearTMProColor(instaGrowTitle);

                if (hasEnoughPremiumCurrency)
                {
                    instaGrowCost.text = StringUtilities.FormatPremiumOutput(OrchardMenu.INSTA_GROW_PRICE);
                }
                else
                {
                    instaGrowCost.text = StringUtilities.FormatPremiumOutput_Insufficient(OrchardMenu.INSTA_GROW_PRICE);
                }
            }
            else
            {
                // When insta-grow is disabled, a full tree with enough premium shows the price
                // greyed out, while a short balance shows the insufficient-funds style instead.
                StringUtilities.FormatNotInteractable(instaGrowTitle);
                if (hasEnoughPremiumCurrency)
                {
                    instaGrowCost.text = StringUtilities.FormatNotInteractable(StringUtilities.FormatPremiumOutput(OrchardMenu.INSTA_GROW_PRICE));
                }
                else
                {
                    instaGrowCost.text = StringUtilities.FormatPremiumOutput_Insufficient(OrchardMenu.INSTA_GROW_PRICE);
                }
            }
        }

        if (moveLayout)
        {
            // Lerping by speed times unscaled delta time covers about 16% of the remaining
            // distance per frame at 60 fps, and it ignores the time scale.
            rt.anchoredPosition = Vector2.Lerp(rt.anchoredPosition, moveTarget, speed * Time.unscaledDeltaTime);

            // Once within 0.01 of the target the card snaps to the exact target and stops.
            if (Vector2.Distance(moveTarget, rt.anchoredPosition) < 0.01f)
            {
                rt.anchoredPosition = moveTarget;
                moveLayout = false;
            }
        }
    }

    public void MoveLeft(int slots)
    {
        // Targets accumulate, so two quick MoveLeft(1) calls end two slots away even if the first
        // move had not finished.
        moveTarget += new Vector2(-moveAmount * slots, 0f);
        moveLayout = true;

        if (layoutItem3D != null)
            layoutItem3D.MoveLeft(slots);
    }

    public void MoveRight(int slots)
    {
        moveTarget += new Vector2(moveAmount * slots, 0f);
        moveLayout = true;

        if (layoutItem3D != null)
            layoutItem3D.MoveRight(slots);
    }
}
