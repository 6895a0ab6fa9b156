/*
 * Shows a smoothed frame time in milliseconds and the matching frames per second on the
 * TextMeshPro text of this object, and rewrites it every frame.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class UI_FrameRateCounterAndDisplay : MonoBehaviour
{
    private TextMeshProUGUI m_Text;
    float deltaTime = 0.0f;
    private string displayString = string.Empty;

    private void Awake()
    {
        m_Text = GetComponent<TextMeshProUGUI>();
    }

    private void Update()
    {
        // Moves the average a tenth of the way toward the latest frame time: at a steady 20 ms,
        // one 40 ms frame raises it to 22 ms.
        deltaTime += (Time.unscaledDeltaTime - deltaTime) * 0.1f;

        int msecs = Mathf.RoundToInt(deltaTime * 1000.0f);
        int fps = Mathf.RoundToInt(1.0f / deltaTime);

        displayString = msecs.ToString() + " ms : " + fps.ToString() + " FPS";
        m_Text.text = displayString;
    }
}
