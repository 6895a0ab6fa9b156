/*
 * Fires its event a fixed number of seconds after the stage opens.
 */
using UnityEngine;
using UnityEngine.Events;

public class TutorialStage_WaitAndContinue : TutorialStage
{
    [SerializeField] private float waitTime;

    [SerializeField] private UnityEvent onWaitFinised;

    public override void OpenStage()
    {
        base.OpenStage();

        // Invoke is called by method name, so renaming WaitFinished would silently stop the event.
        Invoke("WaitFinished", waitTime);
    }
    
    private void WaitFinished()
    {
        if (onWaitFinised != null)
        {
            onWaitFinised.Invoke();
        }
    }
}
