/*
 * Chunk with one entry and one exit point, each held as a child transform; the base class aligns
 * the chunk by its start point, and gizmos show both points in the scene view.
 */
using UnityEngine;

public class LevelChunk : LevelChunkBase
{
    [SerializeField]
    private Transform startPoint;
    [SerializeField]
    private Transform endPoint;

    public override Vector3 GetStartPosition()
    {
        return startPoint.position;
    }
    public override Vector3 GetEndPosition()
    {
        return endPoint.position;
    }

    /// <summary>
    /// Reached from the base class's Reset: "Start" goes one unit behind and "End" one unit ahead
    /// of the chunk on the world z axis, and SetParent keeps those world positions.
    /// </summary>
    protected override void CreateNewStartAndEndObjects()
    {
        GameObject newStart = new GameObject("Start");
        newStart.transform.position = transform.position - Vector3.forward;
        newStart.transform.SetParent(transform);

        startPoint = newStart.transform;

        GameObject newEnd = new GameObject("End");
        newEnd.transform.position = transform.position + Vector3.forward;
        newEnd.transform.SetParent(transform);

        endPoint = newEnd.transform;
    }

    protected virtual void OnDrawGizmos()
    {
        if(startPoint)
        {
            Gizmos.color = Color.green;
            Gizmos.DrawSphere(startPoint.position, .5f);
        }
        if(endPoint)
        {
            Gizmos.color = Color.red;
            Gizmos.DrawSphere(endPoint.position, .5f);
        }
    }
}
