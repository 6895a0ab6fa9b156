/*
 * Runs a repeating reward cycle, timed by play time in seconds. Progress adds the seconds saved in
 * the player profile to a Stopwatch that runs only while the app is in the foreground. Between 600
 * and 900 seconds into a cycle, one reward is rolled if none is held and none has been claimed;
 * past 900 seconds the cycle is reset. A coroutine that queues itself again rechecks at the next
 * boundary, and the static OnClaimableUpdated event fires when a reward appears or is cleared,
 * which plays the bark notification. Static accessors work through a single instance set in Awake.
 */
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using UnityEngine;
using Debug = UnityEngine.Debug;
using UnityEngine.UI;

public class InGameRewarder : MonoBehaviour
{
    #region Game Events

    public delegate void ClaimableUpdated();
    /// <summary>
    /// Static event; Start subscribes ShowNotification to it, and RewardClaimed, ClearReward and
    /// RollAReward raise it.
    /// </summary>
    public static ClaimableUpdated OnClaimableUpdated;

    #endregion

    #region Enums

    public enum RewardType
    {
        Money, Scrap, Premium, MysteryFruit
    }

    #endregion

    #region Reward Tracking

    /// <summary>
    /// Total cycle time is the seconds saved in the profile plus the time on this stopwatch. The
    /// saved value is written only on quit, on a cycle reset and by ForceReward.
    /// </summary>
    private class Progress
    {
        Stopwatch progressTracker = new Stopwatch();

        public Progress()
        {
            progressTracker = new Stopwatch();
        }

        public void StopwatchStartNew()
        {
            // Replaces the stopwatch with a fresh running one, so time gathered on the old one is
            // dropped.
            progressTracker = Stopwatch.StartNew();
        }

        public void StopwatchStart()
        {
            progressTracker.Start();
        }

        public void StopwatchStop()
        {
            progressTracker.Stop();
        }

        public double GetInSeconds()
        {
            // For example, 500 saved seconds plus 120 seconds on the stopwatch gives 620, which
            // falls inside the reward window.
            double progressSeconds = PlayerProfileHandler.GetPlayerProfile_InGameRewardCycleProgress();

            if (progressTracker != null)
            {
                progressSeconds += progressTracker.Elapsed.TotalSeconds;
            }

            return progressSeconds;
        }
    }

    #endregion

    #region Properties

    private Progress progressTracker = new Progress();
    private RewardType rewardType;
    /// <summary>
    /// Whatever RewardHandler returned for the rolled type; null means there is no reward to claim.
    /// </summary>
    private object reward;

    /// <summary>
    /// The static members dereference this, so they need Awake to have run on one rewarder first.
    /// </summary>
    private static InGameRewarder instance;

    /// <summary>
    /// End of a cycle in seconds; the 600 literals used below mark the start of the reward window.
    /// </summary>
    private const float rewardCycleTimeLimit = 900;
    private const float rewardCycleRewardTimeLimit = 300;

    #endregion

    #region Bark Notification

    [SerializeField] private Animator barkNotification;

    private const string barkFirstAnimationState = "First State"; 

    #endregion

    #region Coroutines

    private Coroutine progressCoroutine;
    private Coroutine showNotificationCoroutine;

    #endregion

    #region Init

    private void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }
        else if (instance != this)
        {
            // A second rewarder is only logged; it is not destroyed and does not replace the
            // first.
            Debug.LogError("There is more than one InGameRewarder!", gameObject);
        }
    }

    // Start is called before the first frame update
    void Start()
    {
        // Each Start begins a new stopwatch at zero; earlier sessions count only through the saved
        // profile seconds.
        progressTracker = new Progress();
        progressTracker.StopwatchStartNew();

        QueueIdleCheckProgress();

        // From here on, every change to the reward also tries to show the bark notification.
        OnClaimableUpdated += ShowNotification;
    }

    #endregion

    #region Debug

    /// <summary>
    /// Claims any current reward, then sets saved progress to 610 seconds, unclaimed, with a new
    /// stopwatch. The total is then about 610, inside the window, so CheckProgress rolls a fresh
    /// reward at once.
    /// </summary>
    public static void ForceReward()
    {
        RewardClaimed();
        PlayerProfileHandler.SetPlayerProfile_InGameRewardCycleProgress(610);
        PlayerProfileHandler.SetPlayerProfile_InGameRewardClaimed(false);
        instance.progressTracker.StopwatchStartNew();
        CheckProgress();
    }

    #endregion

    #region Terminal Game Progress

    /// <summary>
    /// Pause and focus both lead to the same leave and return handlers. Stopwatch.Stop and Start do
    /// nothing when it is already in that state, so getting both calls is harmless.
    /// </summary>
    private void OnApplicationPause(bool pause)
    {
        if (pause)
        {
            LeavingApp();
        }
        else
        {
            ReturningToApp();
        }
    }

    private void OnApplicationFocus(bool focus)
    {
        if (!focus)
        {
            LeavingApp();
        }
        else
        {
            ReturningToApp();
        }
    }

    private void OnApplicationQuit()
    {
        // Saves the total seconds; the next session's Progress adds its stopwatch time on top of
        // this value.
        PlayerProfileHandler.SetPlayerProfile_InGameRewardCycleProgress(progressTracker.GetInSeconds());
    }

    #endregion

    #region Out Of Game Progress

    private void LeavingApp()
    {
        if(progressTracker != null)
        {
            progressTracker.StopwatchStop();
        }
    }

    private void ReturningToApp()
    {
        if (progressTracker != null)
        {
            progressTracker.StopwatchStart();
        }

        // Because the stopwatch was stopped while away, time outside the app does not count; the
        // check still runs in case the reward state needs updating.
        CheckProgress();
    }

    #endregion

    #region Idle Game Progress

    private void QueueIdleCheckProgress()
    {
        if (progressCoroutine != null)
        {
            StopCoroutine(progressCoroutine);
        }

        // Waits until the next boundary. At 250 seconds it waits 350 seconds to reach 600; at 700
        // seconds it waits 200 seconds to reach 900.
        if(progressTracker.GetInSeconds() < 600)
        {
            progressCoroutine = StartCoroutine(IdleCheckProgress(600 - (float)progressTracker.GetInSeconds()));
        }
        else
        {
            progressCoroutine = StartCoroutine(IdleCheckProgress(rewardCycleTimeLimit - (float)progressTracker.GetInSeconds()));
        }
    }

    #endregion

    #region Getters

    public static RewardType GetRewardType()
    {
        return instance.rewardType;
    }

    public static object GetReward()
    {
        return instance.reward;
    }

    #endregion

    #region Reward Claimable Logic

    /// <summary>
    /// Also starts the starter pack limited-time offer each time a reward is claimed.
    /// </summary>
    public static void RewardClaimed()
    {
        PlayerProfileHandler.SetPlayerProfile_InGameRewardClaimed(true);
        instance.reward = null;

        if (OnClaimableUpdated != null)
        {
            OnClaimableUpdated();
        }

        PlayerProfileHandler.GetLimitedTimeOfferProfile().TriggerLimitedTimeOffer(LimitedTimeOfferType.StarterPack);
    }

    public static bool IsRewardClaimable()
    {
        // A reward must have been rolled and the profile must not mark it as claimed.
        return (instance.reward != null) && (!PlayerProfileHandler.GetPlayerProfile_InGameRewardClaimed());
    }

    private void ShowNotification()
    {
        if (showNotificationCoroutine != null)
        {
            StopCoroutine(showNotificationCoroutine);
        }

        showNotificationCoroutine = StartCoroutine(ShowNotificationCoroutine());
    }

    private IEnumerator ShowNotificationCoroutine()
    {
        // Waits until the current scene allows the notification, then checks again that a reward
        // is still claimable and the dog house menu is closed.
        yield return new WaitUntil(SceneHandler.IsValidSceneForOutOfGameRewarder);

        if (IsRewardClaimable() && !UIHandler.IsMenuOpen_DogHouse())
        {
            barkNotification.SetBool("Golden", PlayerProfileHandler.GetDogBonusProfile().IsDogBonusActive());
            barkNotification.Play(barkFirstAnimationState);
        }
    }

    #endregion

    #region Game State Checkers.

    public static void CheckProgress()
    {
        if(instance != null)
            instance.CheckProgressLocal();
    }

    private void CheckProgressLocal()
    {
        // The bounds are strict. At exactly 600 or exactly 900 seconds, control falls to the last
        // branch and only clears the reward.
        if (progressTracker.GetInSeconds() > 600 && progressTracker.GetInSeconds() < rewardCycleTimeLimit)
        {
            if (reward == null && !PlayerProfileHandler.GetPlayerProfile_InGameRewardClaimed())
            {
                RollAReward();
            }
        }
        else if (progressTracker.GetInSeconds() > rewardCycleTimeLimit)
        {
            // Resets the cycle: a new stopwatch and zero saved seconds bring the total back to 0,
            // and the claim flag is cleared for the next window.
            progressTracker.StopwatchStartNew();
            PlayerProfileHandler.SetPlayerProfile_InGameRewardCycleProgress(0);
            PlayerProfileHandler.SetPlayerProfile_InGameRewardClaimed(false);
            ClearReward();
        }
        else
        {
            ClearReward();
        }

        QueueIdleCheckProgress();
    }

    private IEnumerator IdleCheckProgress(float waitForInSeconds)
    {
        // Uses real time, so time-scale pauses do not hold back the recheck.
        yield return new WaitForSecondsRealtime(waitForInSeconds);

        CheckProgress();

        if(IsRewardClaimable() && !UIHandler.IsMenuOpen_DogHouse())
        {
            ShowNotification();
        }

        QueueIdleCheckProgress();
    }

    private void ClearReward()
    {
        // Raises the event only when a reward actually existed, so repeated clears do not notify
        // again.
        if (reward != null)
        {
            reward = null;

            if (OnClaimableUpdated != null)
            {
                OnClaimableUpdated();
            }
        }
    }

    #endregion
    
    #region Reward Logic

    private void RollAReward()
    {
        // Weights in RewardType order: Money 4, Scrap 3, Premium 1, MysteryFruit 2, for a total of
        // 10.
        List<int> rewardCycleProbability = new List<int>(){ 4, 3, 1, 2 };

        int cycleCapacity = 0;
        foreach(int i in rewardCycleProbability)
        {
            cycleCapacity += 1 * i;
        }

        int cycleResult = Random.Range(0, cycleCapacity);

        int cycleStep = Random.Range(0, rewardCycleProbability.Count);

        // Walks round the weights from a random start, counting the result down by each weight
        // until it falls below zero. The index it stops on is the reward type.
        do
        {
            // For example, result 5 with start 3: the step wraps to 0 and 5 - 4 leaves 1; the step
            // moves to 1 and 1 - 3 leaves -2, which stops on Scrap. The step moves before each
            // subtraction, so the start index itself is weighed last.
            if(cycleStep < rewardCycleProbability.Count - 1)
            {
                cycleStep += 1;
            }
            else
            {
                cycleStep = 0;
            }
            cycleResult -= rewardCycleProbability[cycleStep];

        } while (cycleResult >= 0);

        // The cast relies on the weight list having the same order as the RewardType values.
        rewardType = (RewardType)cycleStep;

        switch(rewardType)
        {
            case RewardType.Money:
                reward = RewardHandler.GetMoneyReward();
                break;
            case RewardType.Scrap:
                reward = RewardHandler.GetScrapReward();
                break;
            case RewardType.Premium:
                reward = RewardHandler.GetPremiumReward();
                break;
            case RewardType.MysteryFruit:

                reward = RewardHandler.GetMysteryFruit();
                // If no mystery fruit is returned, reward stays null: the claim flag and the event
                // below still go out, but IsRewardClaimable stays false.
                if(reward == null)
                {
                    Debug.LogError("Could not get a Mystery Fruit!  Aborting this RollAReward().");
                    break;
                }

                break;
        }

        // A freshly rolled reward always starts out unclaimed.
        PlayerProfileHandler.SetPlayerProfile_InGameRewardClaimed(false);
        if (OnClaimableUpdated != null)
        {
            OnClaimableUpdated();
        }
    }

    #endregion
}
