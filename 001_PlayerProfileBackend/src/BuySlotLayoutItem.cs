/*
 * A UI card that sells one more tree slot for premium currency. Each frame it eases toward a
 * target position that MoveLeft and MoveRight shift, and it rechecks the player's premium balance
 * to enable the button and pick the cost styling. BuySlot grants the slot, deducts the cost, logs
 * the purchase and asks the parent orchard menu to rebuild its items. Until SetCost is called, the
 * card uses a cost of 150 and slot index -1.
 */
using UnityEngine;
using TMPro;

public class BuySlotLayoutItem : MonoBehaviour, ILayoutItemMoveable
{
    [SerializeField] UnityEngine.UI.Button button;
    [SerializeField] TextMeshProUGUI buttonTitle;
    [SerializeField] TextMeshProUGUI costText;

    RectTransform rt;
    Vector2 moveTarget = Vector2.zero;

    int m_Cost = 150;
    float speed = 10;
    bool moveLayout;
    int m_SlotIndex = -1;

    UnityEngine.UI.CanvasScaler scaler;
    float moveAmount;

    // Start is called before the first frame update
    void Start()
    {
        rt = GetComponent<RectTransform>();
        moveTarget = rt.anchoredPosition;
        scaler = GetComponentInParent<UnityEngine.UI.CanvasScaler>();
        // The slot step is the canvas reference width, so one slot moves the card one full
        // reference width; with a width of 1080, MoveLeft(2) shifts the target by -2160. This
        // needs a CanvasScaler on a parent, or scaler is null and this line throws.
        moveAmount = scaler.referenceResolution.x;
    }

    // Update is called once per frame
    void Update()
    {
        if (moveLayout)
        {
            // Lerping by speed * unscaledDeltaTime closes a fixed share of the remaining gap each
            // frame (about 16% at 60 fps). It ignores Time.timeScale, so the card still slides
            // while the game is paused.
            rt.anchoredPosition = Vector2.Lerp(rt.anchoredPosition, moveTarget, speed * Time.unscaledDeltaTime);
            // Lerp only approaches the target, so the card snaps to it once it is within 0.01 and
            // stops animating.
            if (Vector2.Distance(moveTarget, rt.anchoredPosition) < 0.01f)
            {
                rt.anchoredPosition = moveTarget;
                moveLayout = false;
            }
        }

        // This is polled every frame, so the button and cost text follow any change in balance
        // without needing an event.
        bool canBuy = PlayerProfileHandler.GetPlayerProfile_Premium() >= m_Cost;

        button.interactable = canBuy;

        if(canBuy)
        {
            buttonTitle.ClearTMProColor();
            costText.text = StringUtilities.FormatPremiumOutput(m_Cost);
        }
        else
        {
            buttonTitle.FormatNotInteractable();
            costText.text = StringUtilities.FormatPremiumOutput_Insufficient(m_Cost);
        }
    }
    #region ILayoutItemMoveable

    public void MoveLeft(int slots)
    {
        // The offset is added to the target, not to the current position, so calls made mid-slide
        // add together.
        moveTarget += new Vector2(-moveAmount * slots, 0);
        moveLayout = true;
    }

    public void MoveRight(int slots)
    {
        moveTarget += new Vector2(moveAmount * slots, 0);
        moveLayout = true;
    }

    #endregion

    public void BuySlot()
    {
        // No balance check happens here; the purchase relies on the button being non-interactable
        // when funds are short.
        PlayerProfileHandler.GivePlayerProfile_TreeSlot();
        PlayerProfileHandler.ChangePlayerProfile_Premium(-m_Cost);
        AnalyticsHandler.Orchard_BuyTreeSlot(m_SlotIndex, PlayerProfileHandler.GetPlayerProfile_TreeStoreTier());

        OrchardMenu orchardMenu = GetComponentInParent<OrchardMenu>();
        if(orchardMenu != null)
        {
            // The menu lookup is skipped quietly if the card isn't under an OrchardMenu.
            orchardMenu.RequestCreateLayoutItems();
        }
    }

    public void SetCost(int cost, int slotIndex)
    {
        m_Cost = cost;
        m_SlotIndex = slotIndex;
    }
}
