using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class MenuStageDogHouseDigging : MenuStage
{
    private DogHouseMenu menu;
    private Coroutine coroutine;

    [SerializeField]
    private Image dogImage;
    [SerializeField]
    private Sprite standardDogSprite;
    [SerializeField]
    private Sprite goldenDogSprite;

    public override void OpenMenuStage()
    {
        base.OpenMenuStage();

        // Updates the timer when the screen is open and ready
        coroutine = StartCoroutine(UpdateAndCheck());

        // Cached the reference
        menu = UIHandler.GetDogHouseMenu();

        // Updates dog artwork
        if (PlayerProfileHandler.GetDogBonusProfile().IsDogBonusActive())
        {
            dogImage.sprite = goldenDogSprite;
        }
        else
        {
            dogImage.sprite = standardDogSprite;
        }
    }

    public override void CloseMenuStage()
    {
        if (coroutine != null)
        {
            // Stopped on close so the ten second polling does not outlive the page.
            StopCoroutine(coroutine);
        }
        base.CloseMenuStage();
    }
    
    // Check if the player ready to collect / get new reward
    // If so, cycle up to the correct stage and forfeit the rest of the routine
    private IEnumerator UpdateAndCheck()
    {
        // If ready to collect reward, stop this script. Let menu take care of the operations
        while (!InGameRewarder.IsRewardClaimable())
        {
            InGameRewarder.CheckProgress();
            // Progress is polled every ten real seconds, so a claimable reward can take up to that
            // long to appear.
            yield return new WaitForSecondsRealtime(10);
        }

        // Update visuals
        if (menu != null)
        {
            menu.OpenCorrectMenuStage();
        }
    }
}
