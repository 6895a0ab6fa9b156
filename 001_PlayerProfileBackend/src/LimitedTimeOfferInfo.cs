using UnityEngine;

/// <summary>
/// An offer of one IAP product, available for daysAvailable days after its offer type is triggered.
/// </summary>
[System.Serializable]
public class LimitedTimeOfferInfo
{
    public LimitedTimeOfferType offerType;
    public int daysAvailable;
    public IAPProductTypes product;
}
