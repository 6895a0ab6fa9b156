/*
 * Teaches jumping: while enabled it slows frame time, and after the stage opens it accepts the
 * first strong enough jump made after a short delay.
 */
using UnityEngine;
using UnityEngine.Events;

public class TutorialStage_WaitForJump : TutorialStage
{
    private bool checkForJump;

    [SerializeField] private UnityEvent onJumpSuccessful;

    [SerializeField] private float minimumTime = 0.5f;
    /// <summary>
    /// Time.time at open; the minimum delay is measured from it.
    /// </summary>
    private float timeOfStart;

    public override void OpenStage()
    {
        base.OpenStage();
        checkForJump = true;
        PlayerCharacter.OnPlayerJump += OnPlayerJumped;
        timeOfStart = Time.time;

        AnalyticsHandler.Tutorial_Intro_BeginJump();
    }

    public override void CloseStage()
    {
        checkForJump = false;
        PlayerCharacter.OnPlayerJump -= OnPlayerJumped;

        AnalyticsHandler.Tutorial_Intro_CompleteJump();

        base.CloseStage();
    }

    public void Update()
    {
        // Runs every frame while the component is enabled, whether or not the stage is open.
        TimescaleManager.SetFrameTimescale(0.4f);
    }

    private void OnPlayerJumped(float jumpPercentage)
    {
        // The jump must exceed half strength, and must come more than minimumTime after open:
        // opened at 10.0, a 0.8 jump at 10.3 is ignored, and one at 10.6 is accepted.
        if (jumpPercentage > 0.5f && checkForJump && Time.time - timeOfStart > minimumTime)
        {
            if (onJumpSuccessful != null)
            {
                onJumpSuccessful.Invoke();
            }
            checkForJump = false;
        }
    }
}
