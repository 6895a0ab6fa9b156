/*
 * Drives one premium store button for an in-app purchase product. UpdateData fills the optional
 * name, price and payout fields from the product info. A click starts the purchase with
 * PurchaseComplete as its callback. On success, a currency particle effect plays toward the top
 * bar for each nonzero payout. Each effect is sorted one above this button's canvas. Vertical
 * scrolling of the enclosing scroll view is paused until the effect reports it has finished.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using TMPro;
using I2.Loc;
using EasyMobile;

public class PremiumStoreButton : MonoBehaviour
{
    [SerializeField] private IAPProductTypes productType;
    [SerializeField] private Localize nameDisplay;
    [SerializeField] private TextMeshProUGUI priceDisplay;
    [SerializeField] private TextMeshProUGUI payoutDisplay;

    /// <summary>
    /// Enclosing scroll view, if any. It is locked while payout particles fly so the start position
    /// doesn't drift.
    /// </summary>
    private ScrollRect scrollRect;

    private void Awake()
    {
        Button myButton = GetComponent<Button>();
        if (myButton)
        {
            myButton.onClick.AddListener(ButtonClicked);
        }

        scrollRect = GetComponentInParent<ScrollRect>();
    }

    /// <summary>
    /// Used by limited-time offer panels to reuse one button for whichever product the offer names.
    /// </summary>
    public void ChangeProductType(IAPProductTypes newProductType)
    {
        productType = newProductType;
        UpdateData();
    }

    public void UpdateData()
    {
        IAPProductInfo productInfo = IAPHandler.GetProductInfo(productType);

        if (nameDisplay)
        {
            nameDisplay.SetTerm(productInfo.localizationKey);
        }
        if (priceDisplay)
        {
            priceDisplay.text = productInfo.price;
        }
        if (payoutDisplay)
        {
            payoutDisplay.text = "+ " + StringUtilities.FormatPremiumOutput(productInfo.payout);
        }
    }

    private void ButtonClicked()
    {
        IAPHandler.PurchaseProduct(productType, PurchaseComplete);
    }

    private void PurchaseComplete(bool success, IAPProduct product)
    {
        if (success)
        {
            int premiumOutput = IAPHandler.GetProductPremiumPayout(productType);
            // Integer division maps product order to a rarity of 1 or 2. For example, type 0 gives
            // 1/2 = 0, which clamps to 1. Type 3 gives 4/2 = 2, and type 5 gives 3, which clamps
            // to 2.
            float rarity = Mathf.Clamp((((int)productType) + 1) / 2, 1, 2);
            if (premiumOutput > 0)
            {
                // At least 25, otherwise a tenth of the payout. For example, 500 premium gives 50,
                // and 100 gives 25.
                float particleToAmountRatio = Mathf.Max(25, premiumOutput / 10);
                CurrencyParticleSystem premiumParticle = CurrencyParticleSystemHandler.PlayPremiumParticle(transform.position, TopBar.GetPremiumWorldPosition(), rarity, particleToAmountRatio);
                if (premiumParticle != null)
                {
                    //fixing the wacky popups
                    int canvasSortingOrder = GetComponentInParent<Canvas>().sortingOrder;
                    // One above the button's canvas so the particles draw over the store UI.
                    premiumParticle.GetCanvas().sortingOrder = canvasSortingOrder + 1;
                    if (scrollRect != null)
                    {
                        scrollRect.vertical = false;
                        premiumParticle.finishedShowing += EnableScrolling;
                    }
                }
            }

            int scrapOutput = IAPHandler.GetProductScrapPayout(productType);
            if (scrapOutput > 0)
            {
                float particleToAmountRatio = Mathf.Max(25, scrapOutput / 10);
                CurrencyParticleSystem scrapParticle = CurrencyParticleSystemHandler.PlayScrapParticleWithTopBarWithPremium(transform.position);
                if (scrapParticle != null)
                {
                    //fixing the wacky popups
                    int canvasSortingOrder = GetComponentInParent<Canvas>().sortingOrder;
                    scrapParticle.GetCanvas().sortingOrder = canvasSortingOrder + 1;
                    if (scrollRect != null)
                    {
                        scrollRect.vertical = false;
                        scrapParticle.finishedShowing += EnableScrolling;
                    }
                }
            }
        }
    }

    private void EnableScrolling()
    {
        if (scrollRect == null)
        {
            return;
        }
        scrollRect.vertical = true;
    }
}
