/*
 * Registers the first MountainCamera to wake as a static singleton and hands out its Camera
 * component through GetCamera. A later copy only logs a warning and is never returned.
 */
using UnityEngine;
public class MountainCamera : MonoBehaviour
{
    private static MountainCamera instance;
    private Camera cam;
    private void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }
        else
        {
            Debug.LogWarning("There is more than one MountainCamera!", base.gameObject);
        }
        this.cam = base.GetComponent<Camera>();
    }
    /// <summary>
    /// Yields null, after logging an error, if nothing registered or the registered object had no
    /// Camera, so callers must null-check.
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
                Debug.LogError("There is no camera for the MountainCamera!", instance.gameObject);
            }
        }
        else
        {
            Debug.LogError("There is no MountainCamera instance!");
        }
        return result;
    }
}
