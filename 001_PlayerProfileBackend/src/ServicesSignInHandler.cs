/*
 * Runs game-services sign-in through EasyMobile on one handler object created on first use, and
 * calls the caller's callback on success, on failure, or after a 15-second real-time timeout. The
 * callback takes no arguments, so callers check IsSignedIn for the outcome. A FailedSignIn flag in
 * PlayerPrefs is cleared at each SignIn and set on failure or SignOut, and HasFailedSignInBefore
 * reports it. The first initialization also starts Firebase's asynchronous dependency check.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using EasyMobile;
using Firebase;

public class ServicesSignInHandler : MonoBehaviour
{
    public delegate void SignedInAction();
    private SignedInAction signedInCallback;

    public const float SERVICES_SIGN_IN_TIMEOUT_TIME = 15f;
    private static ServicesSignInHandler instance = null;

    private static bool firebaseInitFailed = false;

    private bool isSigningIn = false;
    private bool signInHandled = false;

    public static bool IsSignedIn()
    {
        return GameServices.IsInitialized();
    }

    public static void SignOut()
    {
        // Ignored while an attempt is running; a completed sign-out also sets the failure flag.
        if (!IsTryingToSignIn())
        {
            GameServices.SignOut();
            TrackSignInFail();
        }
    }

    public static bool HasFailedSignInBefore()
    {
        return (PlayerPrefs.GetInt("FailedSignIn", 0) > 0);
    }

    private static void TrackSignInFail()
    {
        // Writes and saves only when the flag is not already set.
        if (!HasFailedSignInBefore())
        {
            PlayerPrefs.SetInt("FailedSignIn", 1);
            PlayerPrefs.Save();
        }
    }

    private static void ResetSignInFail()
    {
        PlayerPrefs.SetInt("FailedSignIn", 0);
        PlayerPrefs.Save();
    }

    public static bool IsTryingToSignIn()
    {
        if (instance)
        {
            return instance.isSigningIn;
        }

        return false;
    }

    public static void SignIn(SignedInAction callback = null)
    {
        InitializationCheck();

        // Reset sign in failure
        // This will let us track the first login fail so we can prompt
        // the user to sign in later if the offer it
        ResetSignInFail();

        instance.StartServicesSignIn(callback);
    }

    private static void InitializationCheck()
    {
        if (instance == null)
        {
            instance = new GameObject("Services Sign In Handler").AddComponent<ServicesSignInHandler>();
            // The catch only sees exceptions thrown while starting the check; a non-Available
            // result is logged in the continuation and leaves firebaseInitFailed false.
            try
            {
                FirebaseApp.CheckAndFixDependenciesAsync().ContinueWith(task => {
                    var result = task.Result;
                    if (result != DependencyStatus.Available)
                    {
                    // This should never happen if we're only using Cloud Messaging.
                    Debug.LogError(
                  "Could not resolve all Firebase dependencies: " + result);
                    }
              });
            }
            catch
            {
                firebaseInitFailed = true;
            }
        }
    }

    public static bool HasFirebaseInitFailed()
    {
        return firebaseInitFailed;
    }

    private void Awake()
    {
        // Any newly awakened handler replaces the static reference; AddComponent in
        // InitializationCheck runs this before its own assignment.
        instance = this;
    }

    private void StartServicesSignIn(SignedInAction callback)
    {
        // A second SignIn during a running attempt ends here, so its callback is never called.
        if (isSigningIn)
        {
            return;
        }

        this.signedInCallback = callback;

        isSigningIn = true;
        // Register ServicesSignedIn for Sign In succeeded and NoServices for
        // Sign In Failed
        EasyMobile.GameServices.UserLoginFailed += NoServices;
        EasyMobile.GameServices.UserLoginSucceeded += ServicesSignedIn;

        Debug.Log("GSDEBUG: Start Init Game Services");
        GameServices.Init();
        signInHandled = false;

        // Start the sign in timeout countdown
        StartServicesTimeOutCount();
    }

    private void StartServicesTimeOutCount()
    {
        StartCoroutine(SignInTimeoutCheck());
    }

    private IEnumerator SignInTimeoutCheck()
    {
        // Uses a realtime wait, so a Time.timeScale of 0 does not stop the timeout.
        yield return new WaitForSecondsRealtime(SERVICES_SIGN_IN_TIMEOUT_TIME);
        if (!signInHandled)
        {
            Debug.Log("GSDEBUG: Services Timed Out");
            // A timeout runs the callback but, unlike a failure event, does not set the failure
            // flag.
            SignInTimeoutPromptHandler(0);  // Button Index 0 mocks ok button
        }
    }

    private void SignInTimeoutPromptHandler(int buttonIndex)
    {
        if (signedInCallback != null)
        {
            signedInCallback();
        }
        isSigningIn = false;
        signInHandled = true;
    }

    private void ServicesSignedIn()
    {
        if (!signInHandled)
        {
            Debug.Log("GSDEBUG: Services Sign in Success");
            if (signedInCallback != null)
            {
                signedInCallback();
            }
            isSigningIn = false;
            signInHandled = true;
        }
    }

    private void NoServices()
    {
        if (!signInHandled)
        {
            Debug.Log("GSDEBUG: Services Sign in Failed");
            if (signedInCallback != null)
            {
                signedInCallback();
            }
            TrackSignInFail();
            isSigningIn = false;
            signInHandled = true;
        }
    }

}
