/*
 * Player health bar that reads the character's health info every frame. It draws an immediate fill
 * and a trailing fill that eases toward it. The fill color drifts toward one of two colors
 * depending on decay, and a row of icons shows the current bar index. Each instance registers
 * itself as the static current display in Awake, so the last one wins; other scripts use it to
 * find the HUD.
 */
using UnityEngine;
using UnityEngine.UI;

public class HealthDisplay : MonoBehaviour {

    private static HealthDisplay currentDisplay;

    [SerializeField]
    private Image fillImage;
    [SerializeField]
    private Image trailingFillImage;
    [SerializeField]
    private GameObject[] healthBarIcons;
    private float currentLerpValue;
    [SerializeField]
    private float lerpSpeed = 3;

    [SerializeField]
    private Color normalBarColor = Color.green;
    [SerializeField]
    private Color decayHaltColor = Color.blue;

    [SerializeField]
    private float colorLerpSpeed = 5;

    private int cachedHealthBarIndex = -1;

    public static HealthDisplay GetCurrentDisplay()
    {
        return currentDisplay;
    }

    private void Awake() {
        currentDisplay = this;
    }

    private void Update()
    {
        CharacterHealthInfo healthInfo = PlayerCharacter.GetCharacterHealthInfo();
        // Raising the value to the power 1.25 shows less than the raw percentage in between the
        // ends. For example, 0.5 displays about 0.42, while 0 and 1 stay the same.
        float percentage = Mathf.Pow(healthInfo.healthPercentage, 1.25f);

        // While decaying the color blends toward normalBarColor, otherwise toward decayHaltColor.
        // The lerp eases over several frames instead of switching at once.
        if (healthInfo.isDecaying) {
            fillImage.color = Color.Lerp(fillImage.color, normalBarColor, colorLerpSpeed * Time.deltaTime);
        }
        else {
            fillImage.color = Color.Lerp(fillImage.color, decayHaltColor, colorLerpSpeed * Time.deltaTime);
        }

        // Icons are updated only when the bar index changes. The cache starts at -1, so the first
        // frame always updates. Icons up to and including the index are shown: index 1 with 4
        // icons shows icons 0 and 1.
        if (healthInfo.healthBarIndex != cachedHealthBarIndex) {
            if (healthBarIcons.Length > 0) {
               for (int i = 0; i < healthBarIcons.Length; i++) {
                    if (i <= healthInfo.healthBarIndex) {
                        healthBarIcons[i].SetActive(true);
                    }
                    else {
                        healthBarIcons[i].SetActive(false);
                    }
                }
            }
            cachedHealthBarIndex = healthInfo.healthBarIndex;
        } 

        fillImage.fillAmount = percentage;
        // The ease depends on frame rate. With lerpSpeed 3 at 60 fps, each frame closes about 5%
        // of the gap to the new fill.
        currentLerpValue = Mathf.Lerp(currentLerpValue, percentage, lerpSpeed * Time.deltaTime);

        trailingFillImage.fillAmount = currentLerpValue;
    }

}
