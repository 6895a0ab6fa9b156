/*
 * Fills one offer's content panel with its remaining time, its premium and scrap payouts, and a
 * purchase button for its product. After each fill it records the real time, and Update fills the
 * panel again once more than a second has passed, so the countdown ticks without relying on time
 * scale. When an offer has under a millisecond left, the panel asks its parent offer list to
 * rebuild. That rebuild destroys this panel along with the others.
 */
using System;
using UnityEngine;
using I2.Loc;
using TMPro;

public class OfferUIContent : MonoBehaviour
{
    private const float REFRESH_RATE = 1f;

    [SerializeField] private LocalizationParamsManager timeDisplayParams;
    [SerializeField] private TextMeshProUGUI currencyGainDisplay;
    [SerializeField] private Localize bonusDescription;
    [SerializeField] private PremiumStoreButton storeButton;

    private LimitedTimeOfferInfo currentOffer;

    private float timeOfLastUpdate;
    public void FillContent(LimitedTimeOfferInfo offerInfo)
    {
        currentOffer = offerInfo;
        TimeSpan timeLeftOnOffer =
            PlayerProfileHandler.GetLimitedTimeOfferProfile().GetTimeLeftOnOffer(offerInfo);
        // Expired offer: the parent list rebuild removes this entry. The text below is still
        // filled for the current frame.
        if (timeLeftOnOffer.TotalMilliseconds < 1)
        {
            LimitedTimeOfferUI offerUI =
                GetComponentInParent<LimitedTimeOfferUI>();
            if (offerUI)
            {
                offerUI.UpdateOffers();
            }
        }
        timeDisplayParams.SetParameterValue("TIME",
            StringUtilities.GetShortenedTimeString(timeLeftOnOffer),true);
        // Produces two lines, such as "+<premium>" followed by "+<scrap>", each using the shared
        // currency formatting.
        currencyGainDisplay.text = "+" +
            StringUtilities.FormatPremiumOutput(
                IAPHandler.GetProductPremiumPayout(offerInfo.product));
        currencyGainDisplay.text +=
            Environment.NewLine + "+" + StringUtilities.FormatScrapOutput(
            IAPHandler.GetProductScrapPayout(offerInfo.product));
        
        storeButton.ChangeProductType(offerInfo.product);
        timeOfLastUpdate = Time.realtimeSinceStartup;
    }

    public void Update()
    {
        if (Time.realtimeSinceStartup - timeOfLastUpdate > REFRESH_RATE)
        {
            FillContent(currentOffer);
        }
    }
}
