/*
 * Shows rewarded ads through EasyMobile's Advertising API from a single scene-wide instance, whose
 * static members callers use directly. Awake keeps the first instance, spawns missing ad network
 * prefabs, starts runtime initialization and wires the Advertising completed and skipped events to
 * private handlers. ShowRewardedAd mutes game audio, subscribes the caller's callback and starts a
 * coroutine that shows a loaded ad, or loads one and waits up to adTimeOut seconds. Completion,
 * skip and timeout each report a result to the callback, restore audio and reset the completion
 * event to the internal handler alone, which clears the static coroutine reference that
 * CanShowRewardedAd checks.
 */
using EasyMobile;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AdsHandler : MonoBehaviour
{
    /// <summary>
    /// Set by the first Awake; ShowRewardedAd starts its coroutine on it, so that static call needs
    /// an Awake to have run first.
    /// </summary>
    private static AdsHandler instance;
    public const int AdRewardMultiplier = 2;
    /// <summary>
    /// Non-null from ShowRewardedAd until the completed, skipped or timeout path clears it through
    /// the internal handlers; while set, CanShowRewardedAd returns false and ShowRewardedAd starts
    /// nothing new.
    /// </summary>
    private static Coroutine showAdCoroutine;

    [SerializeField] private GameObject[] adNetworkPrefabs;
    public delegate void RewardedAdCompleted(bool success);
    /// <summary>
    /// Holds the internal handler plus any caller callbacks; each result path invokes it and then
    /// resets it to the internal handler alone, so a caller's callback fires for one ad only.
    /// </summary>
    static event RewardedAdCompleted OnRewardedAdCompleted;
    public delegate void RewardedAdSkipped(bool success);
    static event RewardedAdSkipped OnRewardedAdSkipped;
    /// <summary>
    /// Seconds of unscaled time the coroutine waits for a requested ad to load before reporting
    /// failure.
    /// </summary>
    float adTimeOut = 10;

    private void Awake()
    {
        if (instance == null)
            instance = this;
        else
        {
            // Destroy(this) removes only this duplicate component, not its GameObject; returning
            // skips subscribing a second set of handlers, which would run each handler twice per
            // ad.
            Destroy(this);
            return;
        }

        if (adNetworkPrefabs != null && adNetworkPrefabs.Length > 0)
        {
            foreach (GameObject adNetworkPrefab in adNetworkPrefabs)
            {
                // Matches by name, so a prefab whose name already belongs to an object in the
                // scene is not spawned again.
                if (GameObject.Find(adNetworkPrefab.name) == null)
                {
                    Instantiate(adNetworkPrefab);
                }
            }
        }

        IsReady();

        Advertising.RewardedAdCompleted += Advertising_RewardedAdCompleted;
        // Subscribed before any caller callback and re-added first after each reset, so it runs
        // ahead of caller callbacks and clears showAdCoroutine before they run.
        OnRewardedAdCompleted += AdsHandler_onRewardedAdCompleted;
        Advertising.RewardedAdSkipped += Advertising_RewardedAdSkipped;
        OnRewardedAdSkipped += AdsHandler_onRewardedAdSkipped;
    }

    IEnumerator ValidateIronSource()
    {
        while (RuntimeManager.IsInitialized() == false) { yield return null; }
        yield return new WaitForSecondsRealtime(2f);
        Debug.LogWarning("Validating IronSource!");
        IronSource.Agent.validateIntegration();

        yield break;
    }

    /// <summary>
    /// Initializes the ad runtime if needed and returns whether it is initialized.
    /// </summary>
    /// <returns></returns>
    static bool IsReady()
    {
        // Init is called on every check while uninitialized; the coroutine's WaitUntil repeats
        // this each frame until the runtime reports ready.
        if (!RuntimeManager.IsInitialized())
        {
            RuntimeManager.Init();
        }

        return RuntimeManager.IsInitialized();
    }

    /// <summary>
    /// Returns if it is possible to show a rewarded ad
    /// </summary>
    /// <returns></returns>
    public static bool CanShowRewardedAd()
    {
        bool result = false;

        if (showAdCoroutine != null)
        {
            result = false;
        }
        else
        {
            if (IsRewardedAdReady())
            {
                // Only carrier data or local network reachability counts; with no network this
                // returns false even when an ad is loaded.
                if (Application.internetReachability == NetworkReachability.ReachableViaCarrierDataNetwork
                || Application.internetReachability == NetworkReachability.ReachableViaLocalAreaNetwork)
                {
                    result = true;
                }
            }
        }

        return result;
    }

    /// <summary>
    /// Returns whether a rewarded ad is loaded and ready
    /// </summary>
    /// <returns></returns>
    public static bool IsRewardedAdReady()
    {
        if (RuntimeManager.IsInitialized())
        {
            return Advertising.IsRewardedAdReady();
        }
        else
        {
            return false;
        }
    }

    static void SwitchOffGameAudio()
    {
        AudioManager.SetMusicOnOff(false);
        AudioManager.SetSoundEffectsOnoff(false);
    }

    static void RestoreGameAudio()
    {
        // Restores the saved music and sound preferences from GameSettings rather than forcing
        // both on.
        AudioManager.SetMusicOnOff(GameSettings.GetMusicStatus());
        AudioManager.SetSoundEffectsOnoff(GameSettings.GetSFXStatus());
    }

    /// <summary>
    /// Shows a rewarded ad
    /// </summary>
    public static void ShowRewardedAd(RewardedAdCompleted completedCallback)
    {
        // Audio is muted whether or not a new coroutine starts; it comes back only through
        // RestoreGameAudio on a completed, skipped or timed-out ad.
        SwitchOffGameAudio();

        if (showAdCoroutine == null)
        {
            // The callback joins the static event, so it hears the outcome of whichever ad next
            // completes, skips or times out.
            OnRewardedAdCompleted += completedCallback;
            showAdCoroutine = instance.StartCoroutine(instance.ShowRewardedAd_Coroutine(completedCallback));
        }
    }
    /// <summary>
    /// Shows a rewarded ad
    /// </summary>
    /// <param name="completedCallback">The callback to check for the success of the ad.</param>
    /// <returns></returns>
    private IEnumerator ShowRewardedAd_Coroutine(RewardedAdCompleted completedCallback)
    {
        //1. Wait until the ad runtime is initialized
        yield return new WaitUntil(IsReady);

        float timer = 0f;
        if (IsRewardedAdReady())
        {
            ShowRewardedAd_Coroutine_Show();
            // Leaves showAdCoroutine set; the Advertising completed or skipped event clears it
            // once the ad ends.
            yield break;
        }
        else
        {
            // Requests a load once, then polls readiness each frame.
            Advertising.LoadRewardedAd();
            while (timer < adTimeOut)
            {
                if (IsRewardedAdReady())
                {
                    ShowRewardedAd_Coroutine_Show();
                    yield break;
                }
                else
                {
                    // Unscaled delta time keeps the timeout running when Time.timeScale is zero;
                    // at 60 frames per second the loop polls about 600 frames before the 10 second
                    // limit.
                    timer += Time.unscaledDeltaTime;
                    yield return null;
                }
            }
        }

        // On timeout the caller hears false, and audio and the listeners are restored as after a
        // skip.
        if (OnRewardedAdCompleted != null)
            OnRewardedAdCompleted(false);

        RestoreGameAudio();

        // Dropping all subscribers and re-adding the internal handler discards the caller's
        // callback so it does not fire for a later ad.
        OnRewardedAdCompleted = null;
        OnRewardedAdCompleted += AdsHandler_onRewardedAdCompleted;

        yield break;
    }

    void ShowRewardedAd_Coroutine_Show()
    {
        Advertising.ShowRewardedAd();
    }


    private void Advertising_RewardedAdSkipped(RewardedAdNetwork arg1, AdPlacement arg2)
    {
        // Skip passes true to its listeners and false to the waiting caller; only completion
        // reports a real reward.
        if (OnRewardedAdSkipped != null)
            OnRewardedAdSkipped(true);
        if (OnRewardedAdCompleted != null)
            OnRewardedAdCompleted(false);

        RestoreGameAudio();

        OnRewardedAdCompleted = null;
        OnRewardedAdCompleted += AdsHandler_onRewardedAdCompleted;
    }

    /// <summary>
    /// Runs through OnRewardedAdSkipped; clearing the field is what lets CanShowRewardedAd return
    /// true again after a skip.
    /// </summary>
    private void AdsHandler_onRewardedAdSkipped(bool success)
    {
        if (showAdCoroutine != null)
        {
            StopCoroutine(showAdCoroutine);
        }
        showAdCoroutine = null;
    }

    private void Advertising_RewardedAdCompleted(RewardedAdNetwork arg1, AdPlacement arg2)
    {
        // Invoking with true runs the internal handler first, clearing showAdCoroutine, then the
        // caller's callback.
        if (OnRewardedAdCompleted != null)
            OnRewardedAdCompleted(true);

        RestoreGameAudio();

        OnRewardedAdCompleted = null;
        OnRewardedAdCompleted += AdsHandler_onRewardedAdCompleted;
    }

    /// <summary>
    /// Runs on every invocation of the completion event, including the false result from skip and
    /// timeout, so all three paths free the coroutine slot.
    /// </summary>
    private void AdsHandler_onRewardedAdCompleted(bool success)
    {
        if (showAdCoroutine != null)
        {
            StopCoroutine(showAdCoroutine);
        }
        showAdCoroutine = null;
    }
}
