/*
 * Captures the screen area covered by a UI RectTransform, as seen by this object's camera, and
 * passes the image to social sharing. CaptureAndShare only sets a flag. The capture runs in
 * OnPostRender, after the camera has drawn, so ReadPixels sees the finished frame. After sharing
 * it queues a rating prompt, logs analytics and unlocks the share achievement.
 */
using UnityEngine;

public class CameraCaptureSharableRect : MonoBehaviour
{
    Camera m_Camera;
    bool requestSent;
    [SerializeField] RectTransform targetCaptureRect;

    void Awake()
    {
        m_Camera = GetComponent<Camera>();
    }

    public void CaptureAndShare()
    {
        requestSent = true;
    }

    void PerformCapture()
    {
        Rect rect = new Rect();

        Vector3[] corners = new Vector3[4];

        // GetWorldCorners fills bottom-left, top-left, top-right, bottom-right. So
        // corners[2]-corners[1] spans the width, corners[1]-corners[0] spans the height, and
        // corners[0] is the bottom-left origin.
        targetCaptureRect.GetWorldCorners(corners);

        for (int i = 0; i < corners.Length; i++)
        {
            corners[i] = m_Camera.WorldToScreenPoint(corners[i]);
        }

        rect.width = (int)Mathf.Abs(corners[2].x - corners[1].x);
        rect.height = (int)Mathf.Abs(corners[1].y - corners[0].y);
        rect.x = corners[0].x;
        rect.y = corners[0].y;

        Texture2D screenShot = new Texture2D(Mathf.FloorToInt(rect.width), Mathf.FloorToInt(rect.height), TextureFormat.RGB24, false, true);
        // ReadPixels copies from the active render target in screen pixels, with the origin at the
        // bottom-left, matching the corner math above.
        screenShot.ReadPixels(rect, 0, 0);

        screenShot.Apply();

        SocialSharingHandler.SharePicture(screenShot);

        RatingHandler.QueueRatingAsk();
        AnalyticsHandler.Fruit_Shared();
        AchievementHandler.UnlockAchievement(AchievementTypes.SocialMediaShare);
    }

    void OnPostRender()
    {
        if (requestSent)
        {
            PerformCapture();
            // The flag is cleared after the capture, so one request produces one share.
            requestSent = false;
        }
    }
}
