/*
 * A ScriptableObject asset that lists limited-time offer definitions. It filters them by offer
 * type and by the time an offer was triggered to find those still inside their availability
 * window. It also reports whether a product belongs to any offer.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(menuName = "LimitedTimeOfferDictionary")]
public class LimitedTimeOfferDictionary : ScriptableObject
{
    [SerializeField] LimitedTimeOfferInfo[] LimitedTimeOffers;

    public List<LimitedTimeOfferInfo> GetUnExpiredOffers(LimitedTimeOfferType offerType, System.DateTime timeOffered)
    {
        List<LimitedTimeOfferInfo> returnList = new List<LimitedTimeOfferInfo>();
        if (LimitedTimeOffers != null && LimitedTimeOffers.Length > 0)
        {
            System.DateTime currentTime = System.DateTime.UtcNow;
            for (int i = 0; i < LimitedTimeOffers.Length; i++)
            {
                if (LimitedTimeOffers[i].offerType == offerType)
                {
                    // diff.Days truncates to whole days. Triggered 2 days 23 hours ago with
                    // daysAvailable 3, Days is 2, so the offer is still listed; at a full 3 days
                    // it drops out. A timeOffered in the future gives negative days and stays
                    // listed.
                    System.TimeSpan diff = (currentTime - timeOffered);
                    if (diff.Days < LimitedTimeOffers[i].daysAvailable)
                    {
                        returnList.Add(LimitedTimeOffers[i]);
                    }
                }
            }
        }
        return returnList;
    }

    public bool IsProductLimitedTimeOffer(IAPProductTypes productType)
    {
        bool isLTO = false;
        // Unlike GetUnExpiredOffers, this assumes LimitedTimeOffers is assigned; a null array
        // throws here.
        for (int i = 0; i < LimitedTimeOffers.Length; i++)
        {
            if(LimitedTimeOffers[i].product == productType)
            {
                isLTO = true;
                break;
            }
        }

        return isLTO;
    }
}
