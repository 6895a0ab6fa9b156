using UnityEngine;

/// <summary>
/// Each value is its own bit, so completed tutorials combine into one int.
/// </summary>
public enum TutorialTypes
{
    Introduction = 1,
    TreePicking = 2,
    MarketIntro = 4,
    MarketBoosting = 8
}
