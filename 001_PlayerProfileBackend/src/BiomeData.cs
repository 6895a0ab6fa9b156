/*
 * Declares plain terrain data: a struct telling whether something touches ground, where it hit and
 * the surface normal there, plus enums naming kinds of biome spline and kinds of placeable biome
 * object.
 */
using UnityEngine;

public struct GroundStatus
{
    public bool grounded;
    public Vector3 groundHitPoint;
    public Vector3 groundNormal;
}

public enum BiomeSplineTypes
{
    SplineNarrow,
    SplineWide,
    SplineCollider,
    SplineGround,
}

/// <summary>
/// Values follow declaration order from zero, so inserting a member shifts every later value,
/// including any already stored as integers.
/// </summary>
public enum BiomeObjectTypes
{
    Beam,
    Billboard,
    BreakableBarrier,
    Building_Small,
    Building_Medium,
    Building_Large,
    Building_Tunnel,
    Fence,
    Floor,
    Hill,
    Obstacle_Small,
    Obstacle_Vehicle,
    Ramp_Support,
    Ramp_Rope,
    Rock1,
    Rock2,
    Rock3,
    Rock4,
    Tower_Small,
    Tower_Large,
    Tower_Elevated,
    Tower_SupportStructure,
    Tree1,
    Tree2,
    Tree3,
    Wall,
    Deco_Animal1,
    Deco_Animal2,
    Deco_ExteriorHill,
    Deco_GroundAddition,
    Deco_Pole,
    Deco_RoadSign,
    Deco_SpawnZoneObject,
    Deco_Volume1,
    Deco_Volume2,
    Deco_Volume3,
    Deco_ValleyWall,
    Deco_MarketSign,
}
