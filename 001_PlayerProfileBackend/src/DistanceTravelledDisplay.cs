/*
 * Rewrites the label every frame with the tracker's distance, truncated to an int before
 * formatting.
 */
using UnityEngine;
using TMPro;

public class DistanceTravelledDisplay : MonoBehaviour
{
    [SerializeField] private TextMeshProUGUI displayText;

    private void Update()
    {
        displayText.text = StringUtilities.FormatDistanceOutput((int)PlayerScoreTracker.GetDistanceTravelled());
    }
}
