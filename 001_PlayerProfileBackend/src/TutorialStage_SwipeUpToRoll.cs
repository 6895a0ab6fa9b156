/*
 * Waits after opening for the player's first input on the current character, then fires its event
 * once.
 */
using UnityEngine;
using UnityEngine.Events;

public class TutorialStage_SwipeUpToRoll : TutorialStage
{
    /// <summary>
    /// Stays false outside the stage's open period, so input given then is ignored.
    /// </summary>
    private bool checkForSwipe;

    [SerializeField] private UnityEvent onSwipeSuccessful;

    public override void OpenStage()
    {
        base.OpenStage();
        checkForSwipe = true;
        AnalyticsHandler.Tutorial_Intro_BeginRoll();
    }

    public override void CloseStage()
    {
        checkForSwipe = false;

        base.CloseStage();
    }

    void Update()
    {
        if (checkForSwipe && PlayerCharacter.HasPlayerGivenInputOnCurrentCharacter())
        {
            if (onSwipeSuccessful != null)
            {
                onSwipeSuccessful.Invoke();
            }
            // Cleared after the event, so one input fires it once only.
            checkForSwipe = false;
        }
    }
}
