/*
 * Per-player state for limited-time offers: the UTC time each offer type was first triggered, and
 * the products claimed, stored as enum names. Availability combines those start times with the
 * definitions in the LimitedTimeOfferDictionary asset, which is loaded lazily, and then drops
 * claimed products. GetSavableChunk and LoadFromChunk carry the state through a SaveChunk. Events
 * tell listeners when an offer is first triggered or when a product is claimed.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class LimitedTimeOfferProfile
{
    public delegate void OfferClaimedAction();
    public delegate void OfferAvailableAction();

    /// <summary>
    /// Only the first trigger time per offer type is kept; nothing here removes an entry.
    /// </summary>
    Dictionary<LimitedTimeOfferType, DateTime> offerTimes = new Dictionary<LimitedTimeOfferType, DateTime>();
    LimitedTimeOfferDictionary offerDictionary;
    
    /// <summary>
    /// string representation of IAPProductTypes
    /// </summary>
    List<string> claimedOffers = new List<string>();

    public event OfferClaimedAction OnOfferClaimed;
    public event OfferAvailableAction OnNewOfferAvailable;

    public void TriggerLimitedTimeOffer(LimitedTimeOfferType limitedTimeOfferType)
    {
        // Only the first trigger for a type records a time and raises OnNewOfferAvailable;
        // triggering again doesn't restart the clock.
        if (!offerTimes.ContainsKey(limitedTimeOfferType))
        {
            offerTimes.Add(limitedTimeOfferType, System.DateTime.UtcNow);
            
            if(OnNewOfferAvailable != null)
            {
                OnNewOfferAvailable();
            }
        }
    }

    /// <summary>
    /// Check whether offer has been claimed
    /// </summary>
    public bool OfferClaimed(IAPProductTypes productType)
    {
        // Claims are matched by enum name, the same form saved and restored through claimedOffers.
        return claimedOffers.Contains(productType.ToString());
    }

    public void ClaimOffer(IAPProductTypes productType)
    {
        CheckForDictionary();
        // Duplicate claims are ignored, so OnOfferClaimed fires once per product.
        if(!OfferClaimed(productType))
        {
            claimedOffers.Add(productType.ToString());
            if (OnOfferClaimed != null)
            {
                OnOfferClaimed();
            }
        }
    }

    /// <summary>
    /// Will return a list of LimitedTimeOfferInfos which represent all of the offers which can currently be purchased
    /// </summary>
    public List<LimitedTimeOfferInfo> GetAvailableOffers()
    {
        CheckForDictionary();
        List<LimitedTimeOfferInfo> returnList = new List<LimitedTimeOfferInfo>();
        // When the store isn't initialized, the list comes back empty; IsReady also starts
        // initialization.
        if (!IAPHandler.IsReady()) return returnList;

        foreach (KeyValuePair<LimitedTimeOfferType, DateTime> kvp in offerTimes)
        {
            // Each triggered offer type adds the definitions still within their window, measured
            // from that type's trigger time.
            returnList.AddRange(offerDictionary.GetUnExpiredOffers(kvp.Key, kvp.Value));
        }

        if(returnList.Count > 0)
        {
            // Walking backwards lets RemoveAt delete entries without skipping any not yet checked.
            for (int i = returnList.Count - 1; i >= 0; i--)
            {
                if (OfferClaimed(returnList[i].product))
                {
                    returnList.RemoveAt(i);
                }
            }
        }

        return returnList;
    }

    /// <summary>
    /// Will return a TimeSpan representing how long is left on the time-limited offer based on the offerInfo provided
    /// </summary>
    public TimeSpan GetTimeLeftOnOffer(LimitedTimeOfferInfo offerInfo)
    {
        TimeSpan timeLeft = new TimeSpan();
        DateTime currentTime = System.DateTime.UtcNow;
        if (offerTimes.ContainsKey(offerInfo.offerType))
        {
            TimeSpan diff = currentTime - offerTimes[offerInfo.offerType];
            TimeSpan offerDur = new TimeSpan(offerInfo.daysAvailable, 0, 0, 0);
            // With daysAvailable 3 and a trigger 30 hours ago, 42 hours remain. An expired or
            // never-triggered offer returns a zero TimeSpan.
            if (TimeSpan.Compare(diff, offerDur) < 0)
            {
                timeLeft = offerDur - diff;
            }
        }

        return timeLeft;
    }

    public bool IsProductLimitedTimeOffer(IAPProductTypes productType)
    {
        CheckForDictionary();
        return offerDictionary.IsProductLimitedTimeOffer(productType);
    }

    private void CheckForDictionary()
    {
        if (offerDictionary == null)
            offerDictionary = AssetLoader.LoadLimitedTimeOfferDictionary();
    }

    public SaveChunk GetSavableChunk()
    {
        SaveChunk returnChunk = new SaveChunk();

        SaveChunk offerTimesChunk = new SaveChunk();
        foreach(KeyValuePair<LimitedTimeOfferType, DateTime> kvp in offerTimes)
        {
            // Times are stored as DateTime.ToString() text keyed by the enum name and read back
            // with DateTime.TryParse in LoadFromChunk.
            offerTimesChunk.UpdateData(kvp.Key.ToString(), kvp.Value.ToString());
        }

        returnChunk.UpdateData("offerTimes", offerTimesChunk);
        returnChunk.UpdateData("claimedOffers", claimedOffers.ToArray());


        return returnChunk;
    }

    public void LoadFromChunk(SaveChunk saveChunk)
    {
        SaveChunk offerTimesChunk = null;

        if (saveChunk.GetData("offerTimes", ref offerTimesChunk))
        {
            // Only the offer type with underlying value 0 is read back; times saved under other
            // types are not loaded.
            for (int i = 0; i < 1; i++)
            {
                string timeString = string.Empty;
                DateTime parsedTime;
                if (offerTimesChunk.GetData(((LimitedTimeOfferType)i).ToString(), ref timeString))
                {
                    if (DateTime.TryParse(timeString, out parsedTime))
                    {
                        // Add throws if the type is already present, so this expects a profile
                        // with no triggered offers yet.
                        offerTimes.Add((LimitedTimeOfferType)i, parsedTime);
                    }
                }
            }
        }

        string[] claimedOffersArray = null;
        if (saveChunk.GetData("claimedOffers", ref claimedOffersArray))
        {
            // The saved array replaces the claimed list outright instead of merging into it.
            claimedOffers = new List<string>(claimedOffersArray);
        }
    }
}
