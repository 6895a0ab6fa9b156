/*
 * Shows the sign-in or sign-out button to match ServicesSignInHandler.IsSignedIn, checked every
 * frame. SignIn goes straight to the handler. SignOut first opens a confirmation prompt, and on
 * confirm signs out and shows a localized toast.
 */
using UnityEngine;
using UnityEngine.UI;
using EasyMobile;
using I2.Loc;

public class UI_SignInAndOutButtons : MonoBehaviour
{ 
    [SerializeField] private Button SignInButton;
    [SerializeField] private Button SignOutButton;

    public void SignIn()
    {
        ServicesSignInHandler.SignIn();
    }
    public void SignOut()
    {
        TwoStepSystem sysObj = TwoStepSystemHandler.OpenTwoStepPrompt_Basic("Verifications/SignOutCheck", null, OnSignOutConfirm);
        if (sysObj!= null)
        {
            // The prompt's canvas is sorted one above this button's canvas, so it draws on top of
            // it.
            int order = GetComponentInParent<Canvas>().sortingOrder;
            sysObj.GetComponent<Canvas>().sortingOrder = order+1;
        }
        
    }

    void OnSignOutConfirm()
    {
        ServicesSignInHandler.SignOut();
        NativeUI.ShowToast(LocalizationManager.GetTranslation("Verifications/SignOutNotification"), false);
    }

    private void Update()
    {
        if (ServicesSignInHandler.IsSignedIn())
        {
            SignOutButton.gameObject.SetActive(true);
            SignInButton.gameObject.SetActive(false);
        }
        else
        {
            SignOutButton.gameObject.SetActive(false);
            SignInButton.gameObject.SetActive(true);
        }
    }
}
