/*
 * Runs the app's startup in a fixed order. Awake sets the frame rate and stops the screen from
 * sleeping, checks the application identifier, starts EasyMobile, sets up analytics, and listens
 * for purchases that arrive early. Start pauses time and shows the consent dialogue. The
 * dialogue's callback resumes time, starts analytics and begins sign-in; once sign-in finishes or
 * is skipped, a coroutine waits for the player profile, applies settings, spawns prefabs, waits
 * out the startup animation and loads the first scene. The target scene is held in a static field,
 * so other code can change it beforehand through ChangeSceneDestination.
 */
using System.Collections;
using EasyMobile;
using UnityEngine;

public class GameInitializer : MonoBehaviour
{
    #region Constant Variables

    private const string ANDROID_APPLICATIONIDENTIFIER = "com.zalmevel.farmpunks";
    private const string IOS_APPLICATIONIDENTIFIER = "com.zalmevel.farmpunks";

    public const float SERVICES_SIGN_IN_TIMEOUT_TIME = 10.0f;
    /// <summary>
    /// Seconds the init coroutine waits for the startup animation; on any boot but the first, a
    /// touch cuts the wait short.
    /// </summary>
    public const float START_UP_ANIMATION_TIME = 6.7f;

    #endregion

    #region Variables

    [SerializeField] private GameObject[] objectsToSpawn;

    /// <summary>
    /// Static, so it can be set before this component loads the scene; if it is still empty,
    /// MainMenu is loaded.
    /// </summary>
    static private string sceneToLoad = string.Empty;

    #endregion

    #region Methods

    #region Init

    private void Awake()
    {
        Application.targetFrameRate = 60;
        Screen.sleepTimeout = SleepTimeout.NeverSleep;

        RunPiracyCheck();

        EasyMobile.RuntimeManager.Init();

        AnalyticsHandler.IsTestUser(false);

        IAPHandler.ListenForPreInitPurchases();

        Debug.Log("userId = " + AnalyticsHandler.GetUserId());
    }

    private void Start()
    {
        CheckForConcent();
    }

    #endregion

    #region Concent and Platform Service Sign In

    private void CheckForConcent()
    {
        // Time stays paused while the consent dialogue is shown; InitializePlatformFeatures undoes
        // this once the dialogue calls back.
        TimescaleManager.Pause();
        ConsentDialogueHandler.ShowStartUpDialogueIfNotSet(InitializePlatformFeatures);
    }

    private void InitializePlatformFeatures()
    {
        TimescaleManager.UnPause();
        EasyMobile.RuntimeManager.Init();
        AnalyticsHandler.InitUAAnalytics();
        StartSignIn();
    }

    private void StartSignIn()
    {
        // Only attempt to sign in if signing in has not failed before.
        if (!ServicesSignInHandler.HasFailedSignInBefore())
        {
            // SignIn is given StartInit as its callback, so initialisation carries on only after
            // sign-in reports back.
            ServicesSignInHandler.SignIn(StartInit);
        }
        else // Skip sign in.
        {
            StartInit();
        }
    }

    #endregion

    private void StartInit()
    {
        // Stops any earlier run first, so a second call to StartInit restarts the routine instead
        // of running two at once.
        StopAllCoroutines();
        StartCoroutine(InitCheckRoutine());
    }

    #region Init Checks

    private IEnumerator InitCheckRoutine()
    {
        // Initial Delay.
        yield return new WaitForSeconds(0.5f);

        // Player Profile.
        PlayerProfileHandler.InitializePlayerProfile();
        // Checks once per frame until the profile reports that it is ready; settings and spawned
        // objects depend on it.
        while (!PlayerProfileHandler.IsInitialized())
        {
            yield return null;
        }

        // Apply Settings.
        GameSettings.ApplyAllSettings();

        // Instantiate Objects.
        if (objectsToSpawn != null && objectsToSpawn.Length > 0)
        {
            for (int i = 0; i < objectsToSpawn.Length; i++)
            {
                Instantiate(objectsToSpawn[i]);
            }
        }

        // Wait until the startup animation is complete!
        float timer = 0.0f;
        bool firstBoot = string.IsNullOrEmpty(PlayerProfileHandler.GetPlayerProfile_DateTimeOfAppLeave()); // For practical purpose, this really only serves as a check to see whether this is our first boot.
        while (timer < START_UP_ANIMATION_TIME)
        {
            // On a first boot, touches are ignored and the whole animation time plays out.
            if (InputHandler.IsLastTouch() && !firstBoot)
            {
                break;
            }

            timer += Time.deltaTime;

            yield return null;
        }

        MoveToFirstScene();
    }

    #endregion

    #region Scene Changing

    /// <summary>
    /// Has an effect only if called before MoveToFirstScene reads the field.
    /// </summary>
    public static void ChangeSceneDestination(string sceneName)
    {
        sceneToLoad = sceneName;
    }

    private void MoveToFirstScene()
    {
        if (string.IsNullOrEmpty(sceneToLoad))
        {
            sceneToLoad = "MainMenu";
        }

        SceneHandler.LoadScene(sceneToLoad);
    }

    #endregion

    #region Piracy Check

    private void RunPiracyCheck()
    {
        if (IsPiratedApplication())
        {
            // The alert's completion hooks up PiracyPopUpComplete, which quits the app when the
            // popup is closed.
            NativeUI.AlertPopup piracyCheckpopUp = EasyMobile.NativeUI.Alert("CRITICAL ERROR", "Error code: CE-P1R-8" + System.Environment.NewLine + "Press OK to close the app...");
            if(piracyCheckpopUp != null)
            {
                piracyCheckpopUp.OnComplete += PiracyPopUpComplete;
            }

            AnalyticsHandler.ReportPiratedCopy(Application.identifier);
            TimescaleManager.Pause();
            // Removes this component after pausing time, so the consent and sign-in chain it
            // drives does not carry on.
            Destroy(this);
        }
    }

    private bool IsPiratedApplication()
    {
        // Both constants hold the same identifier, so this is true for any identifier other than
        // that one.
        return (Application.identifier != ANDROID_APPLICATIONIDENTIFIER) && (Application.identifier != IOS_APPLICATIONIDENTIFIER);
    }

    /// <summary>
    /// The pressed button's index is ignored; closing the popup in any way quits.
    /// </summary>
    private void PiracyPopUpComplete(int obj)
    {
        Application.Quit();
    }

    #endregion

    #endregion
}
