/*
 * Chunk that forks: one start point and two end points, 0 and 1. The parameterless GetEndPosition
 * reports end 0, so code that only knows LevelChunkBase follows that branch, while callers that
 * know the type can ask for either end by index. Gizmos draw end 0 as a sphere and end 1 as a cube
 * so the two branches can be told apart.
 */
using UnityEngine;

public class LevelChunkSplit : LevelChunkBase
{
    [SerializeField]
    private Transform startPoint;
    [SerializeField]
    private Transform endPoint0;
    [SerializeField]
    private Transform endPoint1;

    public override Vector3 GetStartPosition()
    {
        return startPoint.position;
    }
    public override Vector3 GetEndPosition()
    {
        return GetEndPosition(0);
    }

    public Vector3 GetEndPosition(int index)
    {
        if(index == 0)
        {
            return endPoint0.position;
        }
        else if(index == 1)
        {
            return endPoint1.position;
        }
        else
        {
            Debug.LogError("index must be 0 or 1");
            return endPoint1.position;
        }
    }

    protected override void CreateNewStartAndEndObjects()
    {
        GameObject newStart = new GameObject("Start");
        newStart.transform.position = transform.position - Vector3.forward;
        newStart.transform.SetParent(transform);

        startPoint = newStart.transform;

        GameObject newEnd0 = new GameObject("End 0");
        // End 0 goes one unit ahead and one unit right of the chunk, end 1 ahead and one unit
        // left, on world axes.
        newEnd0.transform.position = transform.position + Vector3.forward + Vector3.right;
        newEnd0.transform.SetParent(transform);

        GameObject newEnd1 = new GameObject("End 1");
        newEnd1.transform.position = transform.position + Vector3.forward + Vector3.left;
        newEnd1.transform.SetParent(transform);

        endPoint0 = newEnd0.transform;
        endPoint1 = newEnd1.transform;
    }

    protected virtual void OnDrawGizmos()
    {
        if(startPoint)
        {
            Gizmos.color = Color.green;
            Gizmos.DrawSphere(startPoint.position, .5f);
        }
        if(endPoint0)
        {
            Gizmos.color = Color.red;
            Gizmos.DrawSphere(endPoint0.position, .5f);
        }
        if(endPoint1)
        {
            Gizmos.color = Color.red;
            Gizmos.DrawCube(endPoint1.position, Vector3.one *.5f);
        }
    }
}
