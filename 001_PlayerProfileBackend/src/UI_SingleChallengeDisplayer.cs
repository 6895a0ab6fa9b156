/*
 * Shows one challenge of a fruit level: title, localized description, progress text, a progress
 * slider, reward text and a collect button styled by reward type. UpdateData reads a
 * ChallengeLevelInfo and picks one of three states from the progress value and the collected flag:
 * in progress, ready to collect, or collected. In the ready state the collect button is wired to
 * ClaimReward. ClaimReward pays out the reward, plays sound and particles, records the collection
 * and calls UpdateData again to switch to the collected state. LerpProgressTo animates the slider
 * separately, and the value it leaves is what GetCurrentSliderPercentage reads next.
 */
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class UI_SingleChallengeDisplayer : MonoBehaviour
{
    [SerializeField] private I2.Loc.Localize challengeNameDisplay;
    [SerializeField] private I2.Loc.Localize challengeDescriptionDisplay;
    [SerializeField] private I2.Loc.LocalizationParamsManager challengeDescriptionParams;
    [SerializeField] private TextMeshProUGUI challengeProgressTextDisplay;
    [SerializeField] private Slider progressSlider;
    [SerializeField] private Image progressFillImage;
    [SerializeField] private Sprite progressFillSprite_Premium;
    [SerializeField] private Sprite progressFillSprite_Scrap;
    [SerializeField] private Sprite completedFillSprite_Premium;
    [SerializeField] private Sprite completedFillSprite_Scrap;
    [SerializeField] private TextMeshProUGUI[] rewardDisplays;
    [SerializeField] private Button collectRewardButton;
    /// <summary>
    /// Filled in Start only when every button sprite and the button itself are assigned; otherwise
    /// it stays null and UpdateData skips the label-colour loops.
    /// </summary>
    private TextMeshProUGUI[] collectButtonTexts;
    /// <summary>
    /// Built in Start from the pressed sprite and the button's existing disabled sprite; it stays a
    /// default struct when Start's sprite check fails, as does scrapSpriteState.
    /// </summary>
    private SpriteState premiumSpriteState;
    [SerializeField] private Sprite premiumSprite_Normal;
    [SerializeField] private Sprite premiumSprite_Pressed;
    private SpriteState scrapSpriteState;
    [SerializeField] private Sprite scrapSprite_Normal;
    [SerializeField] private Sprite scrapSprite_Pressed;
    /// <summary>
    /// Dark grey label colour for scrap buttons; every other reward type uses white labels.
    /// </summary>
    private Color scrapColor = new Color(0.3f, 0.3f, 0.3f, 1f);
    [SerializeField] private GameObject displayRewardCollectedObject;
    [SerializeField] private GameObject displayRewardNotAvailableObject;

    [SerializeField] private SoundEffect moneyEarnedSound;
    [SerializeField] private SoundEffect scrapEarnedSound;
    [SerializeField] private SoundEffect premiumEarnedSound;


    /// <summary>
    /// Copies the button's own disabled sprite into both sprite states, so swapping between them
    /// changes only the pressed look.
    /// </summary>
    private void Start()
    {
        if (scrapSprite_Normal != null && scrapSprite_Pressed != null && completedFillSprite_Scrap != null && premiumSprite_Normal != null && premiumSprite_Pressed != null && completedFillSprite_Premium != null && collectRewardButton != null)
        {
            collectButtonTexts = collectRewardButton.GetComponentsInChildren<TextMeshProUGUI>();

            premiumSpriteState.pressedSprite = premiumSprite_Pressed;
            premiumSpriteState.disabledSprite = collectRewardButton.spriteState.disabledSprite;

            scrapSpriteState.pressedSprite = scrapSprite_Pressed;
            scrapSpriteState.disabledSprite = collectRewardButton.spriteState.disabledSprite;
        }
    }

    /// <summary>
    /// Returns the value the slider currently draws, which during a lerp lies between the old value
    /// and the target.
    /// </summary>
    public float GetCurrentSliderPercentage()
    {
        return progressSlider.value;
    }

    // Gives the given challenge reward.
    private void ClaimReward(ChallengeLevelInfo challengeInfo, int challengeindex)
    {
        // Give out rewards and save the fact that the user has received this reward.
        challengeInfo.levelDefinition.GetChallenge(challengeindex).GivePlayerChallengeReward();

        // Play particles for Scrap rewards and Premium rewards
        CurrencyParticleSystem cps = null;

        // Money rewards get only a sound. Scrap and premium rewards also spawn a particle effect
        // at the collect button's position through CurrencyParticleSystemHandler, which returns
        // the spawned system.
        if (challengeInfo.levelDefinition.GetChallenge(challengeindex).GetRewardType() == ChallengeRewardTypes.Money)
        {
            AudioManager.PlaySound(moneyEarnedSound);
        }
        else if (challengeInfo.levelDefinition.GetChallenge(challengeindex).GetRewardType() == ChallengeRewardTypes.Scrap)
        {
            AudioManager.PlaySound(scrapEarnedSound);

            cps = CurrencyParticleSystemHandler.PlayScrapParticleWithTopBarWithPremium(collectRewardButton.transform.position);
        }
        else if (challengeInfo.levelDefinition.GetChallenge(challengeindex).GetRewardType() == ChallengeRewardTypes.Premium)
        {
            AudioManager.PlaySound(premiumEarnedSound);

            cps = CurrencyParticleSystemHandler.PlayPremiumParticleWithTopBarWithScrap(collectRewardButton.transform.position);
        }

        // cps stays null for money and for any other reward type, so only scrap and premium
        // effects get the sorting adjustment.
        if (cps != null)
        {
            // Puts the particle canvas one sorting step above this displayer's canvas so the
            // effect draws over the panel; for example, a parent order of 5 gives the particles 6.
            int parentSortingOrder = GetComponentInParent<Canvas>().sortingOrder;
            cps.GetComponent<Canvas>().sortingOrder = parentSortingOrder + 1;
        }

        // Store the fact that the reward has been claimed.
        challengeInfo.progress.SetRewardCollected(challengeindex, true);

        // Refreshes this displayer, which now takes the collected branch and hides the collect
        // button. ChallengeUpdater's polling loop sees the stored flag on its next frame.
        UpdateData(challengeInfo, challengeindex);
    }

    /// <summary>
    /// Writes the texts first and then picks the visual state. A null challenge sets only the
    /// progress text, to "X/X", and leaves the slider, sprites and button untouched.
    /// </summary>
    public void UpdateData(ChallengeLevelInfo challengeInfo, int challengeIndex)
    {
        Challenge challenge = challengeInfo.levelDefinition.GetChallenge(challengeIndex);

        if (rewardDisplays != null && rewardDisplays.Length > 0 && challenge != null)
        {
            foreach (TextMeshProUGUI display in rewardDisplays)
            {
                // Every reward label gets the same reward text with a "+ " prefix.
                display.text = "+ " + challenge.GetRewardText();
            }
        }
        if (challengeNameDisplay && challenge != null)
        {
            challengeNameDisplay.SetTerm(challenge.GetTitleLocalizationTerm());
        }
        if (challengeDescriptionDisplay && challenge != null)
        {
            challenge.SetLocalizedDescription(challengeDescriptionDisplay, challengeDescriptionParams);
        }
        if (challengeProgressTextDisplay)
        {
            if (challenge != null)
            {
                challengeProgressTextDisplay.text = challenge.GetProgressText(challengeInfo.progress.GetProgress(challengeIndex));
            }
            else
            {
                challengeProgressTextDisplay.text = "X/X";
            }
        }

        if (challenge != null)
        {
            float challengeProgress = challengeInfo.progress.GetProgress(challengeIndex);
            bool hasCollectedReward = challengeInfo.progress.HasCollectedReward(challengeIndex);
            ChallengeRewardTypes rewardType = challengeInfo.levelDefinition.GetChallenge(challengeIndex).GetRewardType();

            // Set directly, without animation; a LerpRoutine still running would keep writing the
            // slider on later frames.
            progressSlider.value = challengeProgress;

            // Below 1, the reward is unavailable and the button is hidden. At 1 or more without
            // collection, the button is shown and wired. Otherwise the collected marker is shown.
            // Example: 0.99 gives the unavailable state, and 1.0 uncollected gives the button. Any
            // reward type other than Scrap, Money included, gets the premium styling.
            if (challengeProgress < 1)
            {
                if (rewardType == ChallengeRewardTypes.Scrap)
                {
                    // The in-progress state uses the plain fill sprites, while both completed
                    // states below switch to the completed fill sprites.
                    if (scrapSprite_Normal != null && scrapSprite_Pressed != null && completedFillSprite_Scrap != null && collectRewardButton != null && progressFillImage != null)
                    {
                        collectRewardButton.image.sprite = scrapSprite_Normal;
                        collectRewardButton.spriteState = scrapSpriteState;
                        progressFillImage.sprite = progressFillSprite_Scrap;

                    }
                    if (collectButtonTexts != null)
                    {
                        foreach (TextMeshProUGUI text in collectButtonTexts)
                        {
                            text.color = scrapColor;
                        }
                    }
                }
                else
                {
                    if (premiumSprite_Normal != null && premiumSprite_Pressed != null && completedFillSprite_Premium != null && collectRewardButton != null)
                    {
                        collectRewardButton.image.sprite = premiumSprite_Normal;
                        collectRewardButton.spriteState = premiumSpriteState;
                        progressFillImage.sprite = progressFillSprite_Premium;
                    }
                    if (collectButtonTexts != null)
                    {
                        foreach (TextMeshProUGUI text in collectButtonTexts)
                        {
                            text.color = Color.white;
                        }
                    }
                }

                if (displayRewardNotAvailableObject)
                {
                    displayRewardNotAvailableObject.SetActive(true);
                }
                if (displayRewardCollectedObject)
                {
                    displayRewardCollectedObject.SetActive(false);
                }
                if (collectRewardButton)
                {
                    collectRewardButton.gameObject.SetActive(false);
                }
            }
            else if (!hasCollectedReward)
            {
                if (rewardType == ChallengeRewardTypes.Scrap)
                {
                    if (scrapSprite_Normal != null && scrapSprite_Pressed != null && completedFillSprite_Scrap != null && collectRewardButton != null)
                    {
                        collectRewardButton.image.sprite = scrapSprite_Normal;
                        collectRewardButton.spriteState = scrapSpriteState;
                        progressFillImage.sprite = completedFillSprite_Scrap;
                    }
                    if (collectButtonTexts != null)
                    {
                        foreach (TextMeshProUGUI text in collectButtonTexts)
                        {
                            text.color = scrapColor;
                        }
                    }
                }
                else
                {
                    if (premiumSprite_Normal != null && premiumSprite_Pressed != null && completedFillSprite_Premium != null && collectRewardButton != null)
                    {
                        collectRewardButton.image.sprite = premiumSprite_Normal;
                        collectRewardButton.spriteState = premiumSpriteState;
                        progressFillImage.sprite = completedFillSprite_Premium;
                    }
                    if (collectButtonTexts != null)
                    {
                        foreach (TextMeshProUGUI text in collectButtonTexts)
                        {
                            text.color = Color.white;
                        }
                    }
                }

                if (displayRewardNotAvailableObject)
                {
                    displayRewardNotAvailableObject.SetActive(false);
                }
                if (displayRewardCollectedObject)
                {
                    displayRewardCollectedObject.SetActive(false);
                }
                if (collectRewardButton)
                {
                    collectRewardButton.gameObject.SetActive(true);
                    // Dropping earlier listeners means one click claims once, for the
                    // challengeInfo and index captured by this latest call.
                    collectRewardButton.onClick.RemoveAllListeners();
                    collectRewardButton.onClick.AddListener(() => { ClaimReward(challengeInfo, challengeIndex); });
                }
            }
            // Means the reward has already been collected.
            else
            {
                // Keeps the completed fill and reward-type styling but hides the button and shows
                // the collected marker.
                if (rewardType == ChallengeRewardTypes.Scrap)
                {
                    if (scrapSprite_Normal != null && scrapSprite_Pressed != null && completedFillSprite_Scrap != null && collectRewardButton != null)
                    {
                        collectRewardButton.image.sprite = scrapSprite_Normal;
                        collectRewardButton.spriteState = scrapSpriteState;
                        progressFillImage.sprite = completedFillSprite_Scrap;
                    }
                    if (collectButtonTexts != null)
                    {
                        foreach (TextMeshProUGUI text in collectButtonTexts)
                        {
                            text.color = scrapColor;
                        }
                    }
                }
                else
                {
                    if (premiumSprite_Normal != null && premiumSprite_Pressed != null && completedFillSprite_Premium != null && collectRewardButton != null)
                    {
                        collectRewardButton.image.sprite = premiumSprite_Normal;
                        collectRewardButton.spriteState = premiumSpriteState;
                        progressFillImage.sprite = completedFillSprite_Premium;
                    }
                    if (collectButtonTexts != null)
                    {
                        foreach (TextMeshProUGUI text in collectButtonTexts)
                        {
                            text.color = Color.white;
                        }
                    }
                }

                if (displayRewardNotAvailableObject)
                {
                    displayRewardNotAvailableObject.SetActive(false);
                }
                if (displayRewardCollectedObject)
                {
                    displayRewardCollectedObject.SetActive(true);
                }
                if (collectRewardButton)
                {
                    collectRewardButton.gameObject.SetActive(false);
                }
            }
        }
    }

    // One Challenge display for now because the user cannot update multiple challenges at the same time.
    // Will require new functions if the user is to update multiple (visible) challenges at once.
    public void LerpProgressTo(float newProgress, Challenge challenge, float time)
    {
        // Starts a new lerp coroutine without stopping any earlier one, so two quick calls both
        // write the slider until each finishes.
        StartCoroutine(LerpRoutine(newProgress, challenge, time));
    }

    private IEnumerator LerpRoutine(float newProgress, Challenge challenge, float time)
    {
        float percentage = 0;

        // Starts from whatever the slider shows now; a bar at 0.4 moving to 0.9 interpolates
        // across that 0.5 span.
        float currentValue = progressSlider.value;
        float targetValue = newProgress;

        // Unscaled time keeps the bar moving while timeScale is 0. With time 0.5 at 60 fps, each
        // frame adds about 2 × 0.0167 ≈ 0.033, so the lerp ends after about 30 frames. The last
        // step can push percentage past 1, and Mathf.Lerp clamps t, so the slider lands exactly on
        // the target.
        while (percentage < 1f)
        {
            // 1/time because the lerp will run for 'time' seconds => we have to adjust.
            percentage += (1f / time) * Time.unscaledDeltaTime;
            progressSlider.value = Mathf.Lerp(currentValue, targetValue, percentage);

            yield return null;
        }
    }
}
