using UnityEngine;

/// <summary>
/// Car is another name for Standard (the land mount): MountUnlockProfile routes only Standard to
/// the land lists, while the rest of the game names land mounts Car.
/// </summary>
public enum MountTypes
{
    Standard,
    Car = Standard,
    Glider
}
