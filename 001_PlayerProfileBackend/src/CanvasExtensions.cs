/*
 * Converts a world position into coordinates centred on the canvas rect, by way of the camera's
 * viewport space.
 */
using UnityEngine;

public static class CanvasExtensions
{
    public static Vector2 WorldToCanvas(this Canvas canvas, Vector3 world_position, Camera camera = null)
    {
        //camera = null indicates that it's a Screen Space - Overlay canvas...
        if (camera == null) { camera = Camera.main; }

        Vector3 viewPortPosition = camera.WorldToViewportPoint(world_position);
        RectTransform canvasRect = canvas.GetComponent<RectTransform>();
        
        // Viewport 0..1 is scaled by the canvas size, then shifted by half of it. On a 1920x1080
        // canvas, viewport (0.75, 0.5) gives (480, 0).
        return new Vector2(viewPortPosition.x * canvasRect.sizeDelta.x - canvasRect.sizeDelta.x * 0.5f,
                viewPortPosition.y * canvasRect.sizeDelta.y - canvasRect.sizeDelta.y * 0.5f);
    }
}
