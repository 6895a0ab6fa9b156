/*
 * Starts one tutorial, chosen in the inspector, either from Start or when TriggerTutorial is
 * called, unless the player's profile already marks it complete.
 */
using UnityEngine;

public class TutorialTrigger : MonoBehaviour
{
    [SerializeField] private TutorialTypes tutorialType;
    [SerializeField] private bool onStart = true;

    void Start()
    {
        if (onStart)
        {
            TriggerTutorial();
        }
    }

    public void TriggerTutorial()
    {
        // Tutorials already marked complete are skipped, so repeated triggers start nothing.
        if (PlayerProfileHandler.GetTutorialCompletionProfile().IsTutorialComplete(tutorialType))
        {
            return;
        }

        switch(tutorialType)
        {
            case TutorialTypes.Introduction:
                TutorialHandler.BeginTutorial_Introduction();
                break;
            case TutorialTypes.TreePicking:
                TutorialHandler.BeginTutorial_TreePicking();
                break;
            case TutorialTypes.MarketIntro:
                TutorialHandler.BeginTutorial_MarketIntro();
                break;
            case TutorialTypes.MarketBoosting:
                TutorialHandler.BeginTutorial_MarketBoosting();
                break;
            // Types without a case here are logged as errors and start nothing.
            default:
                Debug.LogError("NO SUPPORT FOR TUTORIAL TRIGGER " + tutorialType);
                break;
        }
    }
}
