/*
 * Each frame, turns this object so its forward axis runs from the mountain camera through the
 * object, i.e. pointing away from the camera. It waits until a camera is found.
 */
using UnityEngine;

public class FaceCamera : MonoBehaviour
{
    private Camera cam;
    private float camTimer = 0;

    private float lerpSpeed = 7.0f;

    private void Start()
    {
        if (cam == null)
        {
            GetCamera();
        }
    }

    private void Update()
    {
        if (cam != null)
        {
            Quaternion targetRotation = Quaternion.LookRotation(transform.position - cam.transform.position, Vector3.up);

            transform.rotation = targetRotation;
        }
        else if (camTimer < 1)
        {
            // Unscaled time keeps the one-second wait running while the game is paused. The timer
            // is never reset, so after one second GetCamera is retried every frame until it
            // returns a camera.
            camTimer += Time.unscaledDeltaTime;
        }
        else
        {
            GetCamera();
        }
    }

    private void GetCamera()
    {
        Camera foundCamera = MountainCamera.GetCamera();

        if (foundCamera != null)
        {
            cam = foundCamera;
        }
    }
}
