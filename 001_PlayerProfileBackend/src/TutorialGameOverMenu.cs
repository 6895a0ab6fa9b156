using UnityEngine;
using TMPro;

public class TutorialGameOverMenu : MonoBehaviour
{
    [SerializeField] private TextMeshProUGUI reviveCost;

    // Start is called before the first frame update
    void Start()
    {
        if (reviveCost != null)
        {
            // The displayed revive price is fixed at 4 premium currency here.
            reviveCost.text = StringUtilities.FormatPremiumOutput(4);
        }
    }
}
