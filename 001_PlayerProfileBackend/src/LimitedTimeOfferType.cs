using UnityEngine;

/// <summary>
/// LimitedTimeOfferProfile loads only value 0, so StarterPack must stay first.
/// </summary>
public enum LimitedTimeOfferType
{
    StarterPack = 0
}
