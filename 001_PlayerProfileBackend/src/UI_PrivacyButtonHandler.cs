/*
 * Hides its object at start, asks ConsentDialogueHandler for the player's EEA status, and then
 * shows the object inside the EEA or destroys it otherwise.
 */
using UnityEngine;

public class UI_PrivacyButtonHandler : MonoBehaviour
{
    private void Start()
    {
        if (gameObject.activeInHierarchy)
        {
            gameObject.SetActive(false); // don't show object until script tells us to.
        }
        ConsentDialogueHandler.CheckForUseOfConsent(HandleRegionStatus);
    }

    void HandleRegionStatus(EasyMobile.EEARegionStatus status)
    {
        if (status == EasyMobile.EEARegionStatus.InEEA)
        {
            gameObject.SetActive(true);
        }
        else
        {
            Destroy(gameObject);
        }
    }
}
