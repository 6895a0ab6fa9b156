/*
 * Removes decorations on the inner side of a chunk placed beside another: a Left chunk drops those
 * on the positive x side of its center, a Right chunk those on the negative side, and Solo keeps
 * all.
 */
using UnityEngine;

public class OuterChunkDecoration : MonoBehaviour
{
    public void EvaluateOutDecorationStatus(PathPiece.ChunkPositionType chunkPositionType, Vector3 chunkCenter)
    {
        if(chunkPositionType == PathPiece.ChunkPositionType.Solo)
        {
            return;
        }
        else if(chunkPositionType == PathPiece.ChunkPositionType.Left)
        {
            if(transform.position.x - chunkCenter.x > 0)
            {
                gameObject.SetActive(false);
                // Deactivating first hides the object at once, because Destroy takes effect at
                // frame end.
                Destroy(gameObject);
            }
        }
        else if(chunkPositionType == PathPiece.ChunkPositionType.Right)
        {
            if (transform.position.x - chunkCenter.x < 0)
            {
                gameObject.SetActive(false);
                Destroy(gameObject);
            }
        }
    }
}
