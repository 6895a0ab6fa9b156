/*
 * Polls every frame for the level generator to report a loaded level and fires its event once when
 * it does.
 */
using UnityEngine;
using UnityEngine.Events;

public class TutorialStage_WaitForLevelLoad : TutorialStage
{
    [SerializeField] private UnityEvent OnLevelLoaded;

    /// <summary>
    /// Never reset, so a later level load will not fire the event again.
    /// </summary>
    private bool eventCalled;

    void Update()
    {
        if (!eventCalled)
        {
            if (LevelGenerator.IsLevelLoaded() == true)
            {
                CallEvent();
            }
        }
    }

    void CallEvent()
    {
        eventCalled = true;

        if (OnLevelLoaded != null)
        {
            OnLevelLoaded.Invoke();
        }
    }
}
