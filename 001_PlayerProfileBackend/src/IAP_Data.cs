/*
 * Declares purchasable product kinds, a struct pairing a display key, price text and payout, and
 * challenge reward currencies.
 */
using UnityEngine;

public enum IAPProductTypes
{
    CurrencyTeir1,
    CurrencyTeir2,
    CurrencyTeir3,
    CurrencyTeir4,
    CurrencyTeir5,
    CurrencyTeir6,
    StarterPack
}

public struct IAPProductInfo
{
    public string localizationKey;
    public string price;
    public int payout;
}

public enum ChallengeRewardTypes
{
    Money,
    Scrap,
    Premium
}
