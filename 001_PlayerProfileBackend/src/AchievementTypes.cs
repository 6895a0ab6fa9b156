/*
 * Names achievements with distinct power-of-two values, 1 through 16384, so any set of them fits
 * as bits in one int.
 */
using UnityEngine;

public enum AchievementTypes
{
    FirstLegendary = 1,
    FirstDollar = 2,
    PlantTieredTree = 4,

    UpgradeCannon = 8,

    BuildTractor = 16,

    OneMillionMeters = 32,

    FiftyFruit = 64,

    UltimateTree = 128,

    OneBillionDollars = 256,

    FlyInUFO = 512,

    RollCow = 1024,

    WatchCredits = 2048,

    SocialMediaShare = 4096,
    BailOutAirborne = 8192,
    DieAtMarket = 16384,
}
