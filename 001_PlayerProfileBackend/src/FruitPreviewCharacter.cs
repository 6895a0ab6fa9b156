using UnityEngine;

/// <summary>
/// A 3D fruit model shown in a menu. It stays 5 units in front of its UI anchor, toward the camera
/// that draws it, so it follows the anchor as the layout moves.
/// </summary>
public class FruitPreviewCharacter : MonoBehaviour
{
    /// <summary>
    /// The same distance UI_3DFruitPreviewHandler spawns the model at.
    /// </summary>
    private const float DISTANCE_IN_FRONT_OF_ANCHOR = 5f;

    private RectTransform previewLocation;
    private Camera previewCamera;

    public void SetPreviewLocation(RectTransform location)
    {
        previewLocation = location;
        FollowPreviewLocation();
    }

    public void SetPreviewCamera(Camera camera)
    {
        previewCamera = camera;
        FollowPreviewLocation();
    }

    private void LateUpdate()
    {
        FollowPreviewLocation();
    }

    /// <summary>
    /// Without a camera "in front" is along -Z, as the handler places it.
    /// </summary>
    private void FollowPreviewLocation()
    {
        if (previewLocation == null)
        {
            return;
        }

        Vector3 towardViewer = previewCamera != null ? -previewCamera.transform.forward : Vector3.back;
        transform.position = previewLocation.position + towardViewer * DISTANCE_IN_FRONT_OF_ANCHOR;
    }
}
