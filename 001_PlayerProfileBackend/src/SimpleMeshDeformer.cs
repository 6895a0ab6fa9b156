using UnityEngine;

public class SimpleMeshDeformer : MonoBehaviour
{
    [Tooltip("How much of the mesh a collision will effect. Smaller value = more of the mesh is affected. Local Space, uneffected by object scale")]
    [Range(5, 10)]  public float falloff = 5f;

    public AnimationCurve curve;

    /// <summary>
    /// Value to fix vertices popping up when squished. High values helps fix issue but cause some visual distortion
    /// </summary>
    [Tooltip("Value to fix vertices popping up when squished. High values helps fix issue but cause some visual distortion")]
    public float fixFalloff = 2f;
    public float lerpSpeed = 1f;
    public bool dontDeform;

    float squishPower;
    float previousSquish, squishTime;
    float lastSquish;
    float uniformScale;
    float flyInfluence;

    Vector3 lastHitNorm;
    Vector3 lastHitPoint;

    bool flyDeform;
    Renderer rend;

    void OnEnable() 
    {
        // Renderer.materials gives per-object material copies, so these shader values do not leak
        // to other objects.
        rend = GetComponent<Renderer>();
        // Only the x scale is read, and ModifySquish divides by it. A zero x scale makes the
        // squish power infinite.
        uniformScale = transform.localScale.x;
        // This overwrites the inspector values, so they stay zero for the rest of the object's
        // life.
        if (dontDeform)
        {
            falloff = 0;
            fixFalloff = 0;
        }
        foreach (Material m in rend.materials) 
        {
            m.SetFloat("_Falloff", falloff);
            m.SetFloat("_fixFalloff", fixFalloff);
        }
    }

    public void SetFlyStatus(bool flying, float rotation) 
    {

        // A frame-rate lerp that approaches the target exponentially. At lerpSpeed 1 and dt 0.016,
        // each call covers about 3% of the remaining gap.
        if (flying)
        {
            flyInfluence = Mathf.Lerp(flyInfluence, 1f,
                                         Time.deltaTime * lerpSpeed * 2);
        }
        else
        {
            flyInfluence = Mathf.Lerp(flyInfluence, 0f,
                                        Time.deltaTime * lerpSpeed * 2);
        }

        foreach (Material m in rend.materials)
        {
            m.SetFloat("_FlyInfluence", flyInfluence);
            m.SetFloat("_DirectionRotation", rotation);
        }
    }

    /// <summary>
    /// When collide with wall, the norm and point is sent through and set for material to use when squishing
    /// </summary>
    /// <param name="point"></param>
    /// <param name="hitNormal"></param>
    public void AddDeformingForce(Vector3 point, Vector3 hitNormal) 
    {

        // The normal is kept in world space and converted with the current rotation whenever it is
        // sent.
        lastHitNorm = hitNormal;
        lastHitPoint = transform.InverseTransformPoint(point);
        foreach (Material m in rend.materials) 
        {
            m.SetVector("_HitNormal", transform.InverseTransformDirection(lastHitNorm).normalized);
            m.SetVector("_HitPoint", lastHitPoint);
        }
    }


    /// <summary>
    /// The actual squashing affect. Called from ColliderDeformer
    /// </summary>
    /// <param name="targetSquish">How much squash is needed</param>
    public void ModifySquish(float targetSquish) 
    {
        // squishTime advances once per call, so this must be called every frame for the curve to
        // play.
        squishTime += Time.deltaTime * lerpSpeed;
        //For when triggered another squash before the previous has finished. Using the previous value as start of lerp. Gives more natural look
        if (lastSquish != targetSquish) 
        {
            squishTime = 0;
            previousSquish = squishPower;
        }

        // After the curve has run (time 1 or more), the squish snaps to the target once within
        // 0.01 and restarts from rest.
        if (squishTime >= 1f && Mathf.Abs(squishPower - targetSquish) < 0.01f)
        {
            squishTime = 0;
            squishPower = targetSquish;
            previousSquish = targetSquish;
        }
        else 
        {
            // Unclamped, so a curve that goes past 1 can overshoot for a bounce.
            squishPower = Mathf.LerpUnclamped(previousSquish, targetSquish, curve.Evaluate(squishTime));
        }
        lastSquish = targetSquish;

        // The result is divided by scale, so larger objects squish less in local units.
        squishPower /= uniformScale;

        foreach (Material m in rend.materials) 
        {
            m.SetFloat("_SquishPower", squishPower);
        }
    }
    public void ClearSquish() 
    {
       
        
        // Resends the last hit with the current rotation. Resetting the squish amount is done by
        // the caller through ModifySquish(0).
        foreach (Material m in rend.materials)
        {
            m.SetVector("_HitNormal", transform.InverseTransformDirection(lastHitNorm).normalized);
            m.SetVector("_HitPoint", lastHitPoint);
        }
    }

}
