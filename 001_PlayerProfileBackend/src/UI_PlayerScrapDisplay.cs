/*
 * Shows the player's scrap in the same way as the premium display: a static float eases toward the
 * profile value and snaps once it is within 1. The statics belong to this class, so its count is
 * separate from the other displays.
 */
using UnityEngine;
using TMPro;

public class UI_PlayerScrapDisplay : MonoBehaviour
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
        int target = PlayerProfileHandler.GetPlayerProfile_Scrap();
        displayNumber = Mathf.Lerp(displayNumber, target, LERP_SPEED * Time.unscaledDeltaTime);

        if (Mathf.Abs(target - displayNumber) < 1) // snap to the target value once it gets close.
        {
            displayNumber = target;
        }

        // The cast truncates, so the shown count can trail the target by one until the snap.
        displayText.text = StringUtilities.FormatScrapOutputWithoutIcon((int)displayNumber);
    }


    void FirstStart()
    {
        int target = PlayerProfileHandler.GetPlayerProfile_Scrap();
        displayText.text = StringUtilities.FormatScrapOutputWithoutIcon(target);
        displayNumber = target;
        firstStarted = true;
    }
}
