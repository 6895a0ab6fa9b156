/*
 * Publishes the pivot's world position once at start as a global shader vector.
 */
using UnityEngine;

public class IconOpacityController : MonoBehaviour
{
    public Transform centerPivot;

    void Start()
    {
        Shader.SetGlobalVector("_CenterPosition", centerPivot.position);
    }
}
