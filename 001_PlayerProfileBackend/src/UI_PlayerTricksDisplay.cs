/*
 * Shows a pop-up for tricks reported by PlayerScoreTracker while this component is enabled. Each
 * trick adds its points to a running pool, and the title shows a localized trick name, a combo
 * suffix and an underlay colour for the trick type. Update keeps the pop-up visible for
 * minimumDisplayTime seconds after the last trick and moves it down and shrinks it along
 * fadeOutCurve. The title uses its own copy of the font material, so changing its underlay colour
 * leaves other texts that share the font unchanged; OnDestroy frees the copy.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class UI_PlayerTricksDisplay : MonoBehaviour
{
    [SerializeField] private GameObject displayRoot;
    [SerializeField] private I2.Loc.Localize titleText;
    [SerializeField] private TextMeshProUGUI titleTextDisplay;
    [SerializeField] private TextMeshProUGUI pointsGainedText;

    [SerializeField] private AnimationCurve fadeOutCurve;
    private float currentMoveInPercentage = 0f;
    private Vector3 rootUpPosition;
    private Vector3 rootDownPosition;
    [SerializeField] private float moveInAmount = 20f;
    [SerializeField] private float moveInTime = 3f;
    /// <summary>
    /// Seconds the pop-up stays visible after a trick. The same value decides whether a new trick
    /// adds to the pool or starts it again.
    /// </summary>
    private const float minimumDisplayTime = 1f;

    private bool displayVisible = false;

    private const string WALL_RIDE_COLOR_HEX = "#E1413E";
    private const string MOUNT_RIDE_COLOR_HEX = "#7E7BBD";
    private const string AIR_TIME_COLOR_HEX = "#FCA263";
    private const string GOOD_LANDING_COLOR_HEX = "#A0B44B";
    private const string PERFECT_JUMP_COLOR_HEX = "#BB7BBD";

    PlayerTrickTypes workingTrickType;
    int workingCombo;

    float workingPointsPool = 0;
    float timeofLastTrick = 0;

    Material titleMaterial;

    private void Start()
    {
        displayRoot.SetActive(false);
        // The rest and lowered positions are taken once here, so the pop-up always returns to
        // where the root was at Start.
        rootUpPosition = displayRoot.transform.position;
        rootDownPosition = displayRoot.transform.position + Vector3.down * moveInAmount;
        // The copy is assigned back as the shared material so later colour changes affect only
        // this text.
        titleMaterial = new Material(titleTextDisplay.fontSharedMaterial);
        titleTextDisplay.fontSharedMaterial = titleMaterial;

    }

    private void OnEnable()
    {
        PlayerScoreTracker.OnPlayerPerformedTrick += TrickPerformed;
    }

    private void OnDisable()
    {
        PlayerScoreTracker.OnPlayerPerformedTrick -= TrickPerformed;
    }

    private void OnDestroy()
    {
        if (titleMaterial)
        {
            Destroy(titleMaterial);
        }
    }

    private void Update()
    {
        float timeSinceLastTrick = (Time.time - timeofLastTrick);

        // The curve is sampled at the fraction of moveInTime that has passed: with 3 s, a trick
        // 1.5 s ago reads the curve at 0.5. A curve value of 0 means the raised position at full
        // size, and 1 means lowered by moveInAmount at 1% size.
        float lerpPercent = fadeOutCurve.Evaluate(timeSinceLastTrick / moveInTime);
        displayRoot.transform.position = Vector3.Lerp(rootUpPosition, rootDownPosition, lerpPercent);
        displayRoot.transform.localScale = Vector3.Lerp(Vector3.one, Vector3.one * 0.01f, lerpPercent);

        // With the default 3 s moveInTime, only the first third of the curve plays before the root
        // is hidden at the 1 s mark.
        if (timeSinceLastTrick < minimumDisplayTime && !displayVisible)
        {
            ShowDisplay();
        }
        else if (timeSinceLastTrick > minimumDisplayTime && displayVisible)
        {
            HideDisplay();
        }
        if (displayVisible)
        {
            // The points are rewritten every visible frame, so they show the pool as it grows.
            pointsGainedText.text = "+" + StringUtilities.FormatTrickPointsOutput(workingPointsPool);
        }
    }

    /// <summary>
    /// Subscribed while enabled. Points restart when the trick type changes or the pop-up's time
    /// since the last trick has run out; otherwise they keep adding up.
    /// </summary>
    void TrickPerformed(PlayerTrickTypes trickType, float valueGained, int currentCombo)
    {
        // Two AirTime tricks worth 10 and 15 made 0.5 s apart show +25, but an AirTime 1.5 s later
        // starts again at its own value.
        if (trickType != workingTrickType || Time.time - timeofLastTrick > minimumDisplayTime)
        {
            workingPointsPool = 0;
        }
        if (trickType != workingTrickType || currentCombo != workingCombo)
        {
            UpdateTitleText(trickType, currentCombo);
            // The stored type is updated only after UpdateTitleText, which compares against the
            // previous type to decide whether to change the colour.
            workingTrickType = trickType;
            workingCombo = currentCombo;
        }
        workingPointsPool += valueGained;

        timeofLastTrick = Time.time;

    }

    /// <summary>
    /// comboString is added to the title after its term is set.
    /// </summary>
    void UpdateTitleText(PlayerTrickTypes newTrickType, int currentMultiplier)
    {
        string comboString = string.Empty;

        // A combo of 3 adds " x3"; combos of 1 or less add nothing.
        if (currentMultiplier > 1)
        {
            comboString = " x" + currentMultiplier;

        }

        string tColor = string.Empty;
        titleText.SetTerm("TrickTitles/" + newTrickType.ToString());
        // The suffix is appended to whatever text titleTextDisplay holds once SetTerm returns.
        titleTextDisplay.text += comboString;

        switch (newTrickType)
        {
            case PlayerTrickTypes.WallRide:
                tColor = WALL_RIDE_COLOR_HEX;
                break;
            case PlayerTrickTypes.MountCombo:
                tColor = MOUNT_RIDE_COLOR_HEX;
                break;
            case PlayerTrickTypes.AirTime:
                tColor = AIR_TIME_COLOR_HEX;
                break;
            case PlayerTrickTypes.GoodLanding:
                tColor = GOOD_LANDING_COLOR_HEX;
                break;
            case PlayerTrickTypes.GreatJump:
                tColor = PERFECT_JUMP_COLOR_HEX;
                break;
            default:
                Debug.LogWarning(newTrickType.ToString() + " not supported by UI");
                break;
        }

        // The colour changes only when the trick type changes; a change of combo alone keeps the
        // current underlay.
        if (workingTrickType != newTrickType)
        {
            Color color = new Color();
            if (ColorUtility.TryParseHtmlString(tColor, out color))
            {
                titleMaterial.SetColor("_UnderlayColor", color);
                titleTextDisplay.fontMaterial = titleMaterial;
            }
        }
    }

    void HideDisplay()
    {
        displayVisible = false;
        displayRoot.SetActive(false);
    }

    void ShowDisplay()
    {
        displayVisible = true;
        displayRoot.SetActive(true);
    }


}
