/*
 * Stores a polyline of waypoints relative to a path object and samples points on it by fraction of
 * total length. Each Waypoint keeps an offset from its parent transform, so moving the path moves
 * every point. Awake restores those parent links after loading and registers the path in a static
 * list. Editor helpers insert, remove and ground-snap points, and OnDrawGizmos draws the lines and
 * spheres.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Position converts between world space and a stored offset. With the parent at (5,0,0), setting
/// (6,0,2) stores (1,0,2), and moving the parent to (10,0,0) then reads (11,0,2).
/// </summary>
[System.Serializable]
public class Waypoint
{
    [SerializeField]
    private Transform parent;

    [SerializeField]
    private Vector3 _position;

    public Waypoint(Vector3 _position, Transform _parent)
    {
        // The parent must be set first because the position setter reads parent.position.
        parent = _parent;
        position = _position;
    }

    public Vector3 position
    {
        get { return parent.position + _position; }
        set { _position = value - parent.position; }
    }

    public bool HasParent()
    {
        return parent != null;
    }

    public void SetParent(Transform value)
    {
        parent = value;
    }
}
public class WaypointPath : MonoBehaviour
{
    public Color pathColor = Color.blue;

    [SerializeField]
    [HideInInspector]
    private List<Waypoint> waypoints;

    [SerializeField]
    private float groundSnapHeightOffset = 1f;

    /// <summary>
    /// Every path that wakes adds itself here.
    /// </summary>
    private static List<WaypointPath> WaypointPaths = new List<WaypointPath>();

    private void Awake()
    {
        WaypointPaths.Add(this);

        // Serialized points get their parent reset to this transform, since the offsets are
        // relative to it.
        if(waypoints != null && waypoints.Count > 0)
        {
            foreach(Waypoint point in waypoints)
            {
                point.SetParent(transform);
            }
        }
    }

    #region Editor

    public void AddWaypoint()
    {
        AddWaypoint(0);
    }

    /// <summary>
    /// Each point casts down up to 2 units; a hit moves it to the hit point plus the height offset,
    /// and a miss leaves it unchanged.
    /// </summary>
    public void SnapWaypointsToGround()
    {
        if(waypoints == null || waypoints.Count < 1)
        {
            return;
        }

        foreach(Waypoint waypoint in waypoints)
        {
            RaycastHit hit;
            if(Physics.Raycast(waypoint.position, Vector3.down, out hit, 2f))
            {
                waypoint.position = hit.point + Vector3.up * groundSnapHeightOffset;
            }
        }
    }

    public void AddWaypoint(int insertIndex)
    {
        if(waypoints == null)
        {
            waypoints = new List<Waypoint>();
        }

        Vector3 newWaypointPos = transform.position;

        // A new point goes 3 units forward of the point currently at that index, or at the path
        // origin when there is none. The no-argument overload uses index 0, so it prepends ahead
        // of the old first point.
        Waypoint nextWayPoint = GetWaypoint(insertIndex);
        if(nextWayPoint != null)
        {
            newWaypointPos = nextWayPoint.position + (Vector3.forward * 3f);
        }

        // An index at or past the end appends instead.
        if(insertIndex < waypoints.Count)
        {
            waypoints.Insert(insertIndex, new Waypoint(newWaypointPos, transform));
        }
        else
        {
            waypoints.Add(new Waypoint(newWaypointPos, transform));
        }
    }

    public void RemoveWaypoint(int index)
    {
        // Indices at or past the end are ignored.
        if(waypoints != null && index < waypoints.Count)
        {
            waypoints.RemoveAt(index);
        }
    }

    #endregion

    public int GetNumberOfWaypoints()
    {
        if(waypoints != null)
        {
            return waypoints.Count;
        }
        else
        {
            return 0;
        }
    }

    public float GetPathLength()
    {
        if(waypoints != null && waypoints.Count > 1)
        {
            float currentPathDistance = 0;

            // Sums the segment lengths: (0,0,0), (0,0,3), (4,0,3) gives 3 + 4 = 7.
            for(int i = 0; i < waypoints.Count - 1; i++)
            {
                currentPathDistance += Vector3.Distance(waypoints[i].position, waypoints[i + 1].position);
            }

            return currentPathDistance;
        }
        else
        {
            return 0;
        }
    }

    //Expects percentage between 0 - 1
    public Vector3 GetPointAtPathPercentage(float t)
    {
        if(waypoints != null && waypoints.Count > 0)
        {
            if(waypoints.Count > 1)
            {
                float totalLength = GetPathLength();

                float currentPathPercentage = 0;
                for(int i = 0; i < waypoints.Count - 1; i++)
                {
                    float distanceToNextWaypoint = Vector3.Distance(waypoints[i].position, waypoints[i + 1].position);
                    // Each segment's share of total length. Coincident points give a zero share
                    // and are passed over.
                    float sectionPercentage = distanceToNextWaypoint / totalLength;
                    
                    float sectionStartPercentage = currentPathPercentage;
                    currentPathPercentage += sectionPercentage;

                    // Example with length 7: the shares are 3/7 and 4/7. For t = 0.5, the first
                    // segment ends at 0.4286, so the second is used; 0.0714 in is 0.125 of it,
                    // which is 0.5 along 4, giving (0.5,0,3).
                    if(currentPathPercentage >= t && sectionPercentage > 0)
                    {
                        float percentageIntoCurrentSection = t - sectionStartPercentage;
                        float sectionPercentageIntoSection = percentageIntoCurrentSection / sectionPercentage;

                        Vector3 directionFromPoint1ToPoint2 = (waypoints[i + 1].position - waypoints[i].position);
                        directionFromPoint1ToPoint2.Normalize();

                        return waypoints[i].position + directionFromPoint1ToPoint2 * sectionPercentageIntoSection * distanceToNextWaypoint;
                    }
                }
                // The shares can add up to just under 1, so t at the end gives the last point.
                return waypoints[waypoints.Count - 1].position;
            }
            else
            {
                // A single point is returned for any t.
                return waypoints[0].position;
            }
        }

        // Returned for an empty path.
        return Vector3.zero;
    }

    public Waypoint GetWaypoint(int index)
    {
        // Returns null when the index is at or past the end.
        if(waypoints != null && waypoints.Count > index)
        {
            return waypoints[index];
        }

        return null;
    }

    public Waypoint GetNextWaypoint(Waypoint current)
    {
        // Wraps from the last point to the first. A waypoint not in the list gives -1 + 1 = 0, the
        // first point.
        int currentIndex = waypoints.IndexOf(current);
        currentIndex += 1;

        if(currentIndex >= waypoints.Count)
        {
            currentIndex = 0;
        }

        return waypoints[currentIndex];
    }

    public void ClearAllWaypoints()
    {
        waypoints.Clear();
    }

    private void OnDrawGizmos()
    {
        if (waypoints != null && waypoints.Count > 0)
        {
            for (int i = 0; i < waypoints.Count; i++)
            {
                // One point without a parent clears the whole list and stops drawing.
                if (!waypoints[i].HasParent())
                {
                    ClearAllWaypoints();
                    return;
                }

                Gizmos.color = pathColor;
                if (i < (waypoints.Count - 1) && waypoints.Count > 1)
                {
                    Gizmos.DrawLine(waypoints[i].position, waypoints[i + 1].position);
                }

                Gizmos.DrawSphere(waypoints[i].position, 0.2f);

                Gizmos.color = new Color(1f, 1f, 1f, 0.1f);
            }
        }
    }
}
