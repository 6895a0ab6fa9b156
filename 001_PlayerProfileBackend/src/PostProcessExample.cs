using UnityEngine;

/// <summary>
/// Camera image effect: holds the material the rendered frame is drawn through. Callers swap in
/// their own copy to animate its properties.
/// </summary>
public class PostProcessExample : MonoBehaviour
{
    [SerializeField] private Material postProcessMat;

    public Material PostProcessMat
    {
        get { return postProcessMat; }
        set { postProcessMat = value; }
    }
}
