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
            // The displayed revive price is fixed at the base premium revive cost here.
            reviveCost.text = StringUtilities.FormatPremiumOutput(PlayerReviver.premiumBaseReviveCost);
        }
    }
}
