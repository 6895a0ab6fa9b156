/*
 * Runs the post-round challenge sequence for one fruit type. It advances each challenge's stored
 * progress, animates the per-challenge displayers toward the new values, and waits while the
 * player claims any finished rewards. It then waits for a continue click and may raise the fruit
 * level. RunUpdateRoutine stores the completion callback and starts the coroutine;
 * FillInDisplayInformation refreshes the level text and every displayer and is reused partway
 * through the routine once progress has changed. The routine ends by opening the leaderboard or
 * loading the main menu when a completion event is assigned, and then invokes the stored callback.
 */
using I2.Loc;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class ChallengeUpdater : MonoBehaviour
{
    /// <summary>
    /// Signature of the callback passed to RunUpdateRoutine; it is invoked once, as the last step
    /// of the update routine.
    /// </summary>
    public delegate void OnUpdateCompleteAction();
    private OnUpdateCompleteAction updateCallback;

    private const float lerpTime = 1f;
    private const float waitTime = 3f;

    [SerializeField] private Sprite completeFillSprite;
    [SerializeField] private LocalizationParamsManager levelTextParams;
    [SerializeField] private GameObject challengeUpdateDisplayRoot;
    [SerializeField] private GameObject levelUpDisplayRoot;
    [SerializeField] private LocalizationParamsManager levelUpDisplayTitleParams;
    [SerializeField] private Localize levelUpDescription;
    [SerializeField] private Button continueButton; // On the level-up display
    /// <summary>
    /// Set by the continue button's listener and cleared by the routine as soon as its wait ends,
    /// so the next run waits again.
    /// </summary>
    private bool continueButtonPressed;
    [SerializeField] private UnityEvent OnChallengeUpdaterCompleted;

    [SerializeField] private UI_SingleChallengeDisplayer[] challengeDisplayers;

    [SerializeField] private SoundEffect barFillSound;
    [SerializeField] private SoundEffect challengeCompleteSound;
    [SerializeField] private SoundEffect fruitLevelUpSound;

    /// <summary>
    /// Gives displayer i the challenge at index i, so the order of challengeDisplayers must match
    /// the challenge order. The continue button starts disabled here and is enabled by the routine
    /// only after no rewards remain to collect.
    /// </summary>
    public void FillInDisplayInformation(FruitTypes fruitType)
    {
        ChallengeLevelInfo challengeInfo = ChallengeHandler.GetChallengeInfo(fruitType);

        // Fill in level text.
        levelTextParams.SetParameterValue("FRUIT", LocalizationManager.GetTranslation(StringUtilities.GetFruitTypeLocalizationTerm(fruitType)), false);
        levelTextParams.SetParameterValue("LVL", challengeInfo.progress.GetCurrentLevel().ToString(), true);

        // Fill in slider values
        List<int> challengeAlteredIndexes = new List<int>();
        for (int i = 0; i < challengeDisplayers.Length; ++i)
        {
            challengeDisplayers[i].UpdateData(challengeInfo, i);
        }

        if (continueButton != null)
        {
            DisableContinueButton();
        }
    }

    /// <summary>
    /// The bar animation length is fixed at half a second here.
    /// </summary>
    public void RunUpdateRoutine(FruitTypes fruitType, OnUpdateCompleteAction callback)
    {
        this.updateCallback = callback;

        StartCoroutine(UpdateChallengeProgressRoutine(fruitType, 0.5f));
    }

    // Call this method after the Challenge Updater has been set up to start the update and results process.
    // We have to pass the correct arguments here because they could be "empty" if the challenge updater is called via the level up button.
    private IEnumerator UpdateChallengeProgressRoutine(FruitTypes fruitType, float barLerpTime)
    {
        ChallengeLevelInfo challengeLevelInfo = ChallengeHandler.GetChallengeInfo(fruitType);

        // Start lerps and update challengeLevelInfo at the same time.
        bool challengeCompleted = false;

        for (int i = 0; i < ChallengeLevel.CHALLENGES_PER_LEVEL; ++i)
        {
            Challenge challenge = challengeLevelInfo.levelDefinition.GetChallenge(i);
            // Read before the new progress is stored, so it is the value the bar currently shows.
            // Comparing it with the updated value detects only a challenge that crosses 1 during
            // this run: 0.8 shown and 1.0 updated plays the complete sound, while 1.0 shown and
            // 1.0 updated does not.
            float previousProgress = challengeDisplayers[i].GetCurrentSliderPercentage();

            float updatedProgress = challenge.GetUpdatedProgress(challengeLevelInfo.progress.GetProgress(i));
            challengeLevelInfo.progress.SetProgress(i, updatedProgress);

            if (previousProgress < 1f && updatedProgress >= 1f)
            {
                challengeCompleted = true;
            }

            challengeDisplayers[i].LerpProgressTo(updatedProgress, challenge, barLerpTime);
        }

        // Play sound for fill bar
        AudioManager.PlaySound(barFillSound);

        // Real-time wait, matching the displayers' unscaled lerp, plus a 0.2 s margin. With the
        // 0.5 s lerp this is 0.7 s, so the bars reach their targets before the results are
        // redrawn.
        yield return new WaitForSecondsRealtime(barLerpTime + 0.2f);
        // When it reaches that point, show results.
        if (challengeCompleted)
        {
            // Show "challenge complete" (when a challenge has been completed).
            AudioManager.PlaySound(challengeCompleteSound);
        }

        // Runs after the new progress was stored, so each displayer switches to its collect button
        // or collected marker from the updated values.
        FillInDisplayInformation(fruitType);

        // Keep waiting until all rewards have been claimed.
        bool rewardLeftToCollect = false;
        // Polls once per frame. The flag clears only when every challenge at or above 1 has had
        // its reward claimed through the displayers' collect buttons. When no challenge is
        // finished, the loop exits after one frame.
        do
        {
            rewardLeftToCollect = false;
            for (int i = 0; i < ChallengeLevel.CHALLENGES_PER_LEVEL; ++i)
            {
                if (challengeLevelInfo.progress.GetProgress(i) >= 1f)
                {
                    if (!challengeLevelInfo.progress.HasCollectedReward(i))
                    {
                        rewardLeftToCollect = true;
                    }
                }
            }
            yield return null;
        } while (rewardLeftToCollect == true);

        // Enable continue button after everything
        if (!rewardLeftToCollect)
        {
            EnableContinueButton();
            // Removed first, so a later run does not call ContinueButtonPressed twice per click.
            continueButton.onClick.RemoveListener(ContinueButtonPressed);
            continueButton.onClick.AddListener(ContinueButtonPressed);
            // Pauses until ContinueButtonPressed sets the flag.
            yield return new WaitUntil(() => continueButtonPressed);
            continueButtonPressed = false;
        }

        // Check if we've leveled up
        bool hasLeveledUp = true;
        // A level-up needs every challenge at 1 or more and a current level other than
        // ChallengeSet.MAX_FRUIT_LEVEL.
        for (int i = 0; i < ChallengeLevel.CHALLENGES_PER_LEVEL; ++i)
        {
            if (challengeLevelInfo.progress.GetProgress(i) < 1f)
            {
                hasLeveledUp = false;
            }
        }

        if (challengeLevelInfo.progress.GetCurrentLevel() == ChallengeSet.MAX_FRUIT_LEVEL)
        {
            hasLeveledUp = false;
        }

        if (hasLeveledUp)
        {
            // The reward description is chosen from the level before the increment below.
            levelUpDescription.SetTerm(FruitLevelRewards.GetRewardLocalizationKeyForLevelGain(challengeLevelInfo.progress.GetCurrentLevel()));
            // Update the current level => will make the NEXT level challenges show up.
            challengeLevelInfo.progress.SetCurrentLevel(challengeLevelInfo.progress.GetCurrentLevel() + 1, true);

            levelUpDisplayTitleParams.SetParameterValue("FRUIT", LocalizationManager.GetTranslation(StringUtilities.GetFruitTypeLocalizationTerm(fruitType)));

            challengeUpdateDisplayRoot.SetActive(false);
            levelUpDisplayRoot.SetActive(true);
            continueButton.gameObject.SetActive(false);

            // Play sound
            AudioManager.PlaySound(fruitLevelUpSound);
            // Logged after the increment, so analytics receives the new level.
            AnalyticsHandler.Challenge_LevelUp(fruitType.ToString(), challengeLevelInfo.progress.GetCurrentLevel());

            // Keep this element visible during this period.
            yield return new WaitForSecondsRealtime(waitTime);
        }

        // Signed-in players get the leaderboard menu and the completion event. Players who are not
        // signed in go straight to the MainMenu scene, and the event is not invoked.
        if (OnChallengeUpdaterCompleted != null && ServicesSignInHandler.IsSignedIn())
        {
            UIHandler.OpenMenu_LeaderboardMenu();

            OnChallengeUpdaterCompleted.Invoke();
        }
        else if (OnChallengeUpdaterCompleted != null && !ServicesSignInHandler.IsSignedIn())
        {
            SceneHandler.LoadScene("MainMenu");
        }

        // Reached on every path after the menu or scene step, including when no completion event
        // is assigned.
        if (updateCallback != null)
        {
            updateCallback.Invoke();
        }
    }

    /// <summary>
    /// Makes the button non-interactable at once so it cannot be clicked again before the routine
    /// resumes; the routine clears the flag itself.
    /// </summary>
    private void ContinueButtonPressed()
    {
        DisableContinueButton();
        continueButtonPressed = true;
    }

    /// <summary>
    /// Also greys out the label through StringUtilities when the button has a TextMeshPro child;
    /// EnableContinueButton reverses both steps.
    /// </summary>
    private void DisableContinueButton()
    {
        continueButton.interactable = false;

        TMPro.TextMeshProUGUI continueButtonText = continueButton.GetComponentInChildren<TMPro.TextMeshProUGUI>();
        if (continueButtonText)
        {
            StringUtilities.FormatNotInteractable(continueButtonText);
        }
    }

    private void EnableContinueButton()
    {
        continueButton.interactable = true;

        TMPro.TextMeshProUGUI continueButtonText = continueButton.GetComponentInChildren<TMPro.TextMeshProUGUI>();
        if (continueButtonText)
        {
            StringUtilities.ClearTMProColor(continueButtonText);
        }
    }
}
