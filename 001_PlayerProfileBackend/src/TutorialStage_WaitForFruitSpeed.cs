/*
 * Polls every frame for the player reaching speed-lines speed and fires its event the first time
 * that happens.
 */
using UnityEngine;
using UnityEngine.Events;

public class TutorialStage_WaitForFruitSpeed : TutorialStage
{
    [SerializeField] private UnityEvent OnFruitUpToSpeed;

    /// <summary>
    /// Never reset, so the event fires at most once in this component's lifetime.
    /// </summary>
    private bool eventCalled;

    /// <summary>
    /// Polls whenever the component is enabled, whether or not OpenStage has run.
    /// </summary>
    void Update()
    {
        if (!eventCalled)
        {
            if (PlayerCharacter.IsAtSpeedLinesSpeed() == true)
            {
                CallEvent();
            }
        }
    }

    void CallEvent()
    {
        eventCalled = true;

        if (OnFruitUpToSpeed != null)
        {
            OnFruitUpToSpeed.Invoke();
        }
    }
}
