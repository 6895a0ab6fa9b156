/*
 * Spreads one collision to every SimpleMeshDeformer found under this object at Start, passing the
 * same squish amount and hit point and normal to each one. It also forwards squish resets and
 * flying state, so the child meshes deform together. Start must run before these calls.
 */
using UnityEngine;

public class ColliderDeformer : MonoBehaviour
{
    private SimpleMeshDeformer[] deformers;
    private Rigidbody rBody;
    
    void Start() 
    {
        deformers = GetComponentsInChildren<SimpleMeshDeformer>();
        rBody = GetComponent<Rigidbody>();
    }

    public void SendColl(float force, Vector3 point, Vector3 norm) 
    {
        // Clamp01 limits the squish to 0..1 for every child, so a force of 2.5 squishes the same
        // as 1.
        force = Mathf.Clamp01(force);
        foreach (SimpleMeshDeformer d in deformers) 
        {
            d.ModifySquish(force);
            d.AddDeformingForce(point, norm);
        }
    }

    public void ClearSquish() 
    {
        if (deformers != null)
        {
            foreach (SimpleMeshDeformer d in deformers)
            {
                d.ModifySquish(0f);
                d.ClearSquish();
            }
        }
    }

    public void SetFlyStatus(bool flying, float rotation) 
    {
        if (deformers != null)
        {
            foreach (SimpleMeshDeformer d in deformers)
            {
                d.SetFlyStatus(flying, rotation);
            }
        }
    }
}
