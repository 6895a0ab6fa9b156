/*
 * Shows the player's money and eases the shown figure toward the profile value every frame.
 * displayNumber and firstStarted are static, so all instances share one eased value, and only the
 * first Start snaps it to the current money. ForceStart runs that check again.
 */
using UnityEngine;
using TMPro;

public class UI_PlayerMoneyDisplay : MonoBehaviour
{
    private const float LERP_SPEED = 10f;

    [SerializeField] private TextMeshProUGUI displayText;

    private static bool firstStarted = false;
    static double displayNumber = 0;

    private void Start()
    {
        if (!firstStarted)
        {
            FirstStart();
        }
    }

    void Update()
    {
        double target = PlayerProfileHandler.GetPlayerProfile_Money();
        // The factor is unscaled time times 10, so at 60 fps each frame closes about a sixth of
        // the remaining gap, even while the game is paused.
        displayNumber = MathUtilities.LerpDouble(displayNumber, target, Time.unscaledDeltaTime * LERP_SPEED);
        displayText.text = StringUtilities.FormatMoneyOutputWithoutIcon(displayNumber);
    }

    void FirstStart()
    {
        double target = PlayerProfileHandler.GetPlayerProfile_Money();
        displayText.text = StringUtilities.FormatMoneyOutputWithoutIcon(target);
        displayNumber = target;
        firstStarted = true;
    }

    public TextMeshProUGUI GetText()
    {
        return displayText;
    }

    public void ForceStart()
    {
        Start();
    }
}
