/*
 * Makes a mesh wobble like a spring after hits. Each vertex gets its own velocity, which is pulled
 * back toward the vertex's original position. AddDeformingForce can be called any number of times
 * in a frame, and each call pushes vertices along the hit normal and adds to a squish offset.
 * SetVelocity must then run once per frame: it moves the vertices, smooths the result onto the
 * mesh, and clears the offset so that hits count only until the next call. Start fills the vertex
 * arrays, so it must run before either method.
 */
using UnityEngine;

[RequireComponent(typeof(MeshFilter))]
public class MeshDeformer : MonoBehaviour
{
    [Tooltip("How strongly the mesh is drawn back to it's original shape")]
    public float springForce = 20f;
    [Tooltip("Dampens the spring force, preventing endless bouncing")]
    public float damping = 5f;
    [Tooltip("How much of the mesh a collision will effect. Smaller value = more of the mesh is affected. Local Space, uneffected by object scale")]
    public float falloff = 5f;
    [Tooltip("How quickly does the mesh deform. Lower values remove mesh jitters.")]
    public float lerpSpeed = 8f;
    public float squishCurve = 1f;

    Mesh deformingMesh;
    Vector3[] originalVertices, displacedVertices;
    Vector3[] vertexVelocities;
    Vector3[] targetDisp;

    Vector3 finalDir;
    float maxDot;
    float uniformScale = 1f;
    float speed = 5f;

    Vector3 offsetDir;

    Renderer rend;

    void Start() 
    {
        // MeshFilter.mesh gives this object its own mesh instance, so writing vertices later does
        // not change the shared asset. Both working arrays start as copies of the original
        // positions.
        deformingMesh = GetComponent<MeshFilter>().mesh;
        originalVertices = deformingMesh.vertices;
        displacedVertices = new Vector3[originalVertices.Length];
        targetDisp = new Vector3[originalVertices.Length];
        for (int i = 0; i < originalVertices.Length; i++) 
        {
            displacedVertices[i] = originalVertices[i];
            targetDisp[i] = originalVertices[i];
        }

        vertexVelocities = new Vector3[originalVertices.Length];
        uniformScale = transform.localScale.x;
        rend = GetComponent<Renderer>();
    }

    public void AddDeformingForce(Vector3 point, float force, Vector3 hitNormal, int hitCount) 
    {
        hitNormal = transform.InverseTransformDirection(hitNormal);
        point = transform.InverseTransformPoint(point);

        // Reset before the vertex loop so maxDot ends up as the smallest signed distance of any
        // vertex along the hit normal.
        maxDot = float.PositiveInfinity;

        for (int i = 0; i < displacedVertices.Length; i++) 
        {
            AddForceToVertex(i, point, force, hitNormal);
        }

        // The squish offset points against the normal and is scaled by that smallest distance.
        // Several hits in one frame add together.
        Vector3 finalPos = maxDot * -hitNormal;
        finalDir += finalPos;
    }

    public void AddForceToVertex(int i, Vector3 point, float force, Vector3 hitNormal) 
    {
        Vector3 offset = displacedVertices[i] - point;
        float dot = Vector3.Dot(offset, hitNormal);
        offset = dot * hitNormal;
        if (dot < maxDot) 
        {
            maxDot = dot;
        }
        // Force drops off with distance along the normal. For example, force 1, falloff 5 and a
        // distance of 1 give 1 / 2^5 = 1/32.
        float calcForce = force / Mathf.Pow((1f + offset.sqrMagnitude), falloff);
        float ySpeed = calcForce * Time.deltaTime * speed;
        vertexVelocities[i] += hitNormal.normalized * ySpeed;
    }

    public void SetVelocity() 
    {
        // The offset eases toward the hits gathered this frame at a rate of 12 × deltaTime.
        // Materials that lack the _SquishOffset property are skipped.
        offsetDir = Vector3.Lerp(offsetDir, finalDir, Time.deltaTime * 12f);
        foreach (Material m in rend.materials) 
        {
            if (m.HasProperty("_SquishOffset") == true) { m.SetVector("_SquishOffset", offsetDir); }
        }
        for (int i = 0; i < displacedVertices.Length; i++) 
        {
            UpdateVertex(i);
            // The mesh shows targetDisp, a smoothed copy of the simulated positions, so lower
            // lerpSpeed hides jitter but lags behind.
            targetDisp[i] = Vector3.Lerp(targetDisp[i], displacedVertices[i], Time.deltaTime * lerpSpeed);
        }

        deformingMesh.vertices = targetDisp;
        // Cleared so that next frame's offset uses only the hits added after this call.
        finalDir = Vector3.zero;
    }

    void UpdateVertex(int i) 
    {
        Vector3 velocity = vertexVelocities[i];
        Vector3 displacement = displacedVertices[i] - originalVertices[i];
        // Hooke-style pull back toward the original position. Then damping scales the velocity by
        // 1 - damping·dt, for example 1 - 5·0.02 = 0.9.
        velocity -= displacement * springForce * Time.deltaTime;
        velocity *= 1f - (damping * Time.deltaTime);
        vertexVelocities[i] = velocity;
        displacedVertices[i] += velocity * Time.deltaTime;
    }
}
