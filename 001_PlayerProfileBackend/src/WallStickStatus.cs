using UnityEngine;

/// <summary>
/// A default instance reads as not wall riding, with zero hit point and normal.
/// </summary>
public struct WallStickStatus
{
    public bool isWallRiding;
    public Vector3 hitPoint;
    public Vector3 wallNormal;
}
