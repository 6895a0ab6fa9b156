using System.Collections;
using UnityEngine;

/// <summary>
/// Governs what happens during the loading screen.
/// </summary>
public class LoadingScreen : MonoBehaviour
{
    /// <summary>
    /// Returns true if the LoadingScreen is currently open.
    /// </summary>
    private static bool loadingScreenShowing = false;

    [SerializeField]
    private GameObject root;
    private Animator rootAC;

    private LoadingScreenFruitIconSetter iconSetter;
    private bool init;

    //Class Methods
    
    /// <summary>
    /// Static legacy function to determine if the loading screen is currently open.
    /// </summary>
    /// <returns></returns>
    public static bool IsLoadingScreenShowing()
    {
        return loadingScreenShowing;
    }

    void Awake()
    {
        // Init is public and guarded so another caller may run it earlier than Awake without
        // subscribing twice.
        Init();
    }

    /// <summary>
    /// Protected Init call to ensure the Loading Screen has its relevant SceneHandler events loaded prior to during.
    /// </summary>
    public void Init()
    {
        if (!init)
        {
            rootAC = root.GetComponent<Animator>();
            iconSetter = GetComponentInChildren<LoadingScreenFruitIconSetter>(true);

            // The handlers stay subscribed to static events with no unsubscribe here, so a
            // destroyed screen would still be called.
            SceneHandler.beginningSceneLoad += Show;
            SceneHandler.completedSceneLoad += Hide;

            init = true;
        }
    }


    /// <summary>
    /// Opens the loading screen
    /// </summary>
    void Show()
    {
        // Refreshed on each load so the icon follows the character chosen since the last show.
        iconSetter.SetIcon();
        root.SetActive(true);
        loadingScreenShowing = true;
    }

    /// <summary>
    /// Calls the HideCoroutine() object.
    /// Every loading screen call should utilize this method in its instancing,
    /// as it is the only GameObject allowed to close itself.
    /// </summary>
    void Hide()
    {
        StartCoroutine(HideCoroutine());
        // Reported closed at once though the root stays active for two more seconds.
        loadingScreenShowing = false;
    }

    IEnumerator HideCoroutine()
    {
        rootAC.SetBool("Loaded", true);

        // Real time so the exit animation finishes even with time scale at zero.
        yield return new WaitForSecondsRealtime(2.0f);

        rootAC.SetBool("Loaded", false);

        root.SetActive(false);
    }
}
