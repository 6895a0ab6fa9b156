using UnityEngine;
using TMPro;

/// <summary>
/// Developer frame-rate display: an overlay canvas holding a UI_FrameRateCounterAndDisplay, built on
/// first Show and kept across scenes.
/// </summary>
public static class FPSCounter
{
    private static GameObject display;

    public static bool IsActive()
    {
        return display != null && display.activeSelf;
    }

    public static void Show()
    {
        if (display == null)
        {
            display = new GameObject("FPS Counter", typeof(Canvas));
            Object.DontDestroyOnLoad(display);

            GameObject text = new GameObject("Frame Rate");
            text.transform.SetParent(display.transform, false);
            // The text goes on first; the counter looks it up in Awake.
            text.AddComponent<TextMeshProUGUI>();
            text.AddComponent<UI_FrameRateCounterAndDisplay>();
        }

        display.SetActive(true);
    }

    public static void Hide()
    {
        if (display != null)
        {
            display.SetActive(false);
        }
    }
}
