/*
 * Stores a fill fraction and passes it straight to the image's fillAmount, which Unity clamps to
 * the 0–1 range.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class FillBarDisplay : MonoBehaviour
{
    [SerializeField] private Image fillImage;

    private float fillPercentage;

    public void UpdateInfo(float newFillPercentage)
    {
        fillPercentage = newFillPercentage;

        fillImage.fillAmount = fillPercentage;
    }
}
