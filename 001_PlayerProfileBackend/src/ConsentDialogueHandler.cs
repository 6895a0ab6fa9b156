/*
 * Gets and records the player's ad data consent, showing a localized consent dialog only to
 * players whom the privacy check places in the EEA. The startup call first reads a stored
 * PlayerPrefs flag. If the flag is unset, it asks for the region and races that asynchronous check
 * against a three-second timeout, and whichever reports first decides whether the dialog appears.
 * Static fields carry the pending completion callback and the manual flag between these calls, and
 * a lazily created component instance exists only to run coroutines. Accepting grants consent to
 * advertising, saves the flag and fires the callback, while the privacy button opens the policy
 * page and shows the dialog again.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using EasyMobile;
using System;

public class ConsentDialogueHandler : MonoBehaviour
{
    #region Static Variables

    /// <summary>
    /// Created on demand by InstanceCheck, because static members cannot start coroutines; the
    /// region timeout and the delayed re-show run on this instance.
    /// </summary>
    private static ConsentDialogueHandler instance = null;
    /// <summary>
    /// Set by whichever of the region reply or the timeout arrives first, so that the later one
    /// does nothing and the callback fires once per check.
    /// </summary>
    private static bool regionChecked = false;
    private const float TIME_TO_WAIT_FOR_REGION_CHECK = 3f;
    public delegate void ConsentCompleteAction();
    /// <summary>
    /// The pending callback and the manual flag live in statics because the dialog's Completed
    /// handler is static and runs after the call that showed the dialog has returned.
    /// </summary>
    private static ConsentCompleteAction completedCallback;
    private static bool manualPopUp;

    #endregion // Static Variables

    private const string AD_TOGGLE_ID = "AdsConsent";

    #region StartUp

    /// <summary>
    /// Must run before anything touches instance; the handler lives on a new, unparented
    /// GameObject.
    /// </summary>
    public static void InstanceCheck()
    {
        if (instance == null)
        {
            GameObject handlerObject = new GameObject("Consent Dialogue Handler Instance");
            instance = handlerObject.AddComponent<ConsentDialogueHandler>();
        }
    }

    #endregion // StartUp

    #region Consent Checks And Setting

    public static bool HasSetConsent()
    {
        // A missing key reads as 0, so a fresh install counts as consent not set.
        return PlayerPrefs.GetInt("ConsentSet", 0) > 0;
    }
    private static void ConsentHasBeenSet()
    {
        PlayerPrefs.SetInt("ConsentSet", 1);
        PlayerPrefs.Save();
    }

    #endregion // Consent Checks And Setting

    #region Checking For User In An EEA Region To Determine How To Handle Consent

    public static void CheckForUseOfConsent(System.Action<EEARegionStatus> callback)
    {
        InstanceCheck();
        // Reset so a new check can fire its callback again; the region request and the timeout
        // coroutine are started together and race.
        regionChecked = false;
        Privacy.IsInEEARegion((EEARegionStatus status) => { EEARegionCallback(status, callback); });
        instance.StartCoroutine(instance.RegionCheckTimeout(callback));
    }
    static void EEARegionCallback(EEARegionStatus status, System.Action<EEARegionStatus> callback)
    {
        if(regionChecked)
        {
            Debug.LogWarning("Already Checked Region");
            return;
        }
        regionChecked = true;
        if(callback != null)
        {
            callback(status);
        }
        else
        {
            Debug.LogWarning("NO CALLBACK");
        }
    }
    IEnumerator RegionCheckTimeout(System.Action<EEARegionStatus> callback)
    {
        // Waits in real time, so a paused time scale does not stall the timeout. If no region
        // reply arrives within 3 seconds, the callback gets Unknown, which skips the dialog.
        yield return new WaitForSecondsRealtime(TIME_TO_WAIT_FOR_REGION_CHECK);
        if (!regionChecked)
        {
            regionChecked = true;
            Debug.LogWarning("Region Check Timed Out");
            if (callback != null)
            {
                callback(EEARegionStatus.Unknown);
            }
            else
            {
                Debug.LogWarning("NO CALLBACK");
            }
        }
    }

    #endregion // Checking For User In An EEA Region To Determine How To Handle Consent

    #region Display Dialogue (through Private Policy button)
    
    IEnumerator DisplayDialogueAfterPrivacyLink()
    {
        // Short real-time delay after the policy page is opened before the dialog is reopened;
        // manualPopUp keeps the value it had for the first showing.
        yield return new WaitForSecondsRealtime(0.5f);
        ShowStartUpDialogue(EEARegionStatus.InEEA);
    }

    #endregion //Display Dialogue (through Private Policy button)

    #region Display Dialogue (Start up dialogue)

    /// <summary>
    /// Startup entry point. With consent already saved, the callback fires at once; otherwise the
    /// region check decides what happens. Each path ends in the callback except the privacy button,
    /// which loops back to the dialog.
    /// </summary>
    public static void ShowStartUpDialogueIfNotSet(ConsentCompleteAction callback)
    {
        manualPopUp = false;
        completedCallback = callback;
        if (!HasSetConsent())
        {
           ConsentDialogueHandler.CheckForUseOfConsent(ShowStartUpDialogue);
        }
        else
        {
            if (completedCallback != null)
            {
                completedCallback();
            }
        }
    }
    /// <summary>
    /// Only InEEA shows the dialog. NotInEEA and Unknown, including a timed-out check, go straight
    /// to the completion callback without saving consent, so the check runs again on the next
    /// startup.
    /// </summary>
    static void ShowStartUpDialogue(EEARegionStatus regionStatus)
    {
        switch (regionStatus)
        {
            case EEARegionStatus.InEEA:
                ConsentDialog dialog = GetLocalizedDialogue();
                dialog.Completed += ConsentComplete;
                dialog.Show(manualPopUp);
                break;
            default:
                if (completedCallback != null)
                {
                    completedCallback();
                }
                break;
        }
    }

    public static void ShowManualConsentPopUp()
    {
        manualPopUp = true;
        // Cleared so that a manual reopen does not fire a startup callback left over from an
        // earlier call.
        completedCallback = null;
        ShowStartUpDialogue(EEARegionStatus.InEEA);            
    }
    #endregion //Display Dialogue (Start up dialogue)

    #region Dialogue Handling
   
    private static void ConsentComplete(ConsentDialog dialog, ConsentDialog.CompletedResults results)
    {
        // Any button other than the privacy one counts as acceptance.
        if (results.buttonId == "PRIVACY_BUTTON")
        {
            Application.OpenURL("http://www.zalmevel.example/privacy-policy/");
            InstanceCheck();
            instance.StartCoroutine(instance.DisplayDialogueAfterPrivacyLink());
        }
        else
        {
            Debug.Log("CONSENT COMPLETE");
            // Consent is granted and stored before the callback runs, so HasSetConsent is already
            // true inside the callback.
            Advertising.GrantDataPrivacyConsent();
            ConsentHasBeenSet();
            if (completedCallback != null)
            {
                completedCallback.Invoke();
            }
            // Only manually opened dialogs show the confirmation alert.
            if (manualPopUp)
            {
                NativeUI.Alert(
                    I2.Loc.LocalizationManager.GetTranslation("Verifications/ConsentChangeTitle"),
                    I2.Loc.LocalizationManager.GetTranslation("Verifications/ConsentChangeDesc"),
                    I2.Loc.LocalizationManager.GetTranslation("Verifications/ConsentChangeConfirm")
                    );
            }
        }
    }
    /// <summary>
    /// Content is appended in display order: title, description, privacy button, a blank line, then
    /// the accept button. The privacy button id must match the string that ConsentComplete tests.
    /// </summary>
    private static ConsentDialog GetLocalizedDialogue()
    {
        
        ConsentDialog dialog = new ConsentDialog();
        
        dialog.Title = I2.Loc.LocalizationManager.GetTranslation("Consent/DialogTitle");
        
        dialog.AppendText(I2.Loc.LocalizationManager.GetTranslation("Consent/GeneralDescription"));
        
        ConsentDialog.Button privacyButton = new ConsentDialog.Button("PRIVACY_BUTTON");
        privacyButton.Title = I2.Loc.LocalizationManager.GetTranslation("Consent/DialogTitle");
        privacyButton.TitleColor = Color.white;
        privacyButton.BodyColor = Color.blue;
        dialog.AppendButton(privacyButton);

        dialog.AppendText(System.Environment.NewLine);

        ConsentDialog.Button acceptButton = new ConsentDialog.Button("ACCEPT_BUTTON");
        acceptButton.Title = I2.Loc.LocalizationManager.GetTranslation("Consent/AcceptButton");
        acceptButton.TitleColor = Color.white;
        acceptButton.BodyColor = Color.green;
        dialog.AppendButton(acceptButton);

        return dialog;
    }
    #endregion //Dialogue Handling
}
