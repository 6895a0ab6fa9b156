/*
 * Shows the player's premium currency and eases a float toward the profile value every frame,
 * snapping once it is within 1. The static fields are shared by every instance of this class, so
 * only the first Start shows the exact value at once.
 */
using UnityEngine;
using TMPro;

public class UI_PlayerPremiumDisplay : MonoBehaviour
{
    private const float LERP_SPEED = 10f;

    [SerializeField] private TextMeshProUGUI displayText;

    private static bool firstStarted = false;
    static float displayNumber = 0;

    private void Start()
    {
        if (!firstStarted)
        {
            FirstStart();
        }
    }

    void Update()
    {
        int target = PlayerProfileHandler.GetPlayerProfile_Premium();
        displayNumber = Mathf.Lerp(displayNumber, target, LERP_SPEED * Time.unscaledDeltaTime);

        if (Mathf.Abs(target - displayNumber) < 1) // snap to the target value once it gets close.
        {
            displayNumber = target;
        }

        // The cast truncates, so a value rising past 98.7 shows as 98.
        displayText.text = StringUtilities.FormatPremiumOutputWithoutIcon((int)displayNumber);
    }


    void FirstStart()
    {
        int target = PlayerProfileHandler.GetPlayerProfile_Premium();
        displayText.text = StringUtilities.FormatPremiumOutputWithoutIcon(target);
        displayNumber = target;
        firstStarted = true;
    }
}
