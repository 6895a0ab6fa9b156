/*
 * Keeps a static reference to the first OrchardCamera to wake and exposes its Camera component.
 * Duplicates log a warning and cache their own camera, but are never served.
 */
using UnityEngine;
public class OrchardCamera : MonoBehaviour
{
    private static OrchardCamera instance;
    private Camera cam;
    private void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }
        else
        {
            Debug.LogWarning("There is more than one OrchardCamera!", base.gameObject);
        }
        this.cam = base.GetComponent<Camera>();
    }
    /// <summary>
    /// Returns null with an error logged when no instance registered or it has no Camera, so
    /// callers must null-check.
    /// </summary>
    public static Camera GetCamera()
    {
        Camera result = null;
        if (instance != null)
        {
            if (instance.cam != null)
            {
                result = instance.cam;
            }
            else
            {
                Debug.LogError("There is no camera for the OrchardCamera!", instance.gameObject);
            }
        }
        else
        {
            Debug.LogError("There is no OrchardCamera instance!");
        }
        return result;
    }
}
