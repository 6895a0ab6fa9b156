using UnityEngine;

/// <summary>
/// Names are part of the "TrickTitles/" localisation terms; None means no trick.
/// </summary>
public enum PlayerTrickTypes
{
    None,
    WallRide,
    MountCombo,
    AirTime,
    GoodLanding,
    GreatJump
}
