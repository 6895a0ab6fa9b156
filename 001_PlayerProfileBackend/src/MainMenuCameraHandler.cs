using UnityEngine;

/// <summary>
/// Keeps one menu camera on at a time: the camera activated last is enabled and the one before it
/// is disabled.
/// </summary>
public static class MainMenuCameraHandler
{
    private static Camera activeCamera;

    public static void ActivateCamera(Camera camera)
    {
        if (activeCamera != null && activeCamera != camera)
        {
            activeCamera.enabled = false;
        }

        activeCamera = camera;

        if (activeCamera != null)
        {
            activeCamera.enabled = true;
        }
    }
}
