using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class LeaderboardRankUp : MonoBehaviour
{
    /// <summary>
    /// Returns true if the RankUpScreen is currently open.
    /// Legacy of the object's original use.
    /// </summary>
    private static bool rankUpScreenShowing = false;

    /// <summary>
    /// Set to true once the rank text has finished lerping to the new rank.
    /// </summary>
    private static bool rankLerpFinished = false;

    /// <summary>
    /// The amount of time in seconds that will be spent incrementing the rank.
    /// </summary>
    private const float RANK_LERP_TIME = 1.0f;

    [SerializeField]
    private GameObject root;
    private Animator rootAC;

    // Shared Text Object
    [SerializeField]
    private TextMeshProUGUI rankText;
    [SerializeField]
    private TextMeshProUGUI rankMessageText;

    // Rank Background Colour Rules
    [SerializeField]
    private Image rankBG_Image;
    private Color rankBG_ForegroundColour;
    private Color rankBG_BackgroundColour;
    [SerializeField]
    private Color rankBG_NewForegroundColour;
    [SerializeField]
    private Color rankBG_NewBackgroundColour;

    //Class Methods

    /// <summary>
    /// Static legacy function to determine if the RankUpScreen is currently open.
    /// </summary>
    /// <returns></returns>
    public static bool IsRankUpScreenShowing()
    {
        return rankUpScreenShowing;
    }

    void Start()
    {
        root.SetActive(false);
        rootAC = root.GetComponent<Animator>();

        // Set up background colours
        if (rankBG_Image.material != null)
        {
            // A copy of the material is made so the colour and scroll changes below touch only
            // this image, not every user of the shared material.
            rankBG_Image.material = new Material(rankBG_Image.material);

            if (rankBG_Image.material.HasProperty("_ForegroundColor"))
            {
                rankBG_ForegroundColour = rankBG_Image.material.GetColor("_ForegroundColor");
            }
            if (rankBG_Image.material.HasProperty("_BackgroundColor"))
            {
                rankBG_BackgroundColour = rankBG_Image.material.GetColor("_BackgroundColor");
            }
            if (rankBG_Image.material.HasProperty("_ScrollSpeed"))
            {
                // Scrolling is frozen by zeroing the speed on the copy.
                rankBG_Image.material.SetVector("_ScrollSpeed", Vector4.zero);
            }
        }
    }

    /// <summary>
    /// Opens the rank up screen
    /// </summary>
    public void Show()
    {
        if (!rankUpScreenShowing)
        {
            StartCoroutine(ShowCoroutine());
        }
    }
    private IEnumerator ShowCoroutine()
    {
        // Ranks are zero-based; a previous rank of 0 is treated as no earlier entry, so a real
        // first place also counts as new.
        double previousRank = LeaderboardHandler.Debug_GetPreviousPlayerLeaderboardEntry().rank;
        double currentRank = LeaderboardHandler.Debug_GetPlayerLeaderboardEntry().rank;

        // Default as new
        if (previousRank == 0.0d)
        {
            previousRank = currentRank;
        }

        // Both ranks become one-based here, so the top-20 check and all text use displayed
        // numbers.
        previousRank += 1;
        currentRank += 1;

        rankText.text = StringUtilities.FormatRankOutput(previousRank);

        // Sets the new colours if the new rank is Top 20
        if (currentRank <= 20.0d)
        {
            rankMessageText.text = "You're on a roll!";
            SetRankBGColor(rankBG_NewForegroundColour, rankBG_NewBackgroundColour);
            SetRankTextColor(rankBG_NewForegroundColour);
        }

        // Show the screen
        root.SetActive(true);
        // Set before the wait so a second Show during the delay does not start another run.
        rankUpScreenShowing = true;

        // Real time is used so the delay still runs when the game is paused through time scale.
        yield return new WaitForSecondsRealtime(RANK_LERP_TIME);

        // Lerp
        StartCoroutine(LerpRank(previousRank, currentRank));
    }

    /// <summary>
    /// Closes the rank up screen
    /// </summary>
    public void Hide()
    {
        if (rankUpScreenShowing)
        {
            StartCoroutine(HideCoroutine());
            // The flag clears at once while the close animation still plays, so Show can start
            // again during the 3.5 second hide.
            rankUpScreenShowing = false;
        }
    }

    /// <summary>
    /// Returns if the text has finished lerping.
    /// Works like an event. When true, return as true one time and then loops to false.
    /// </summary>

    public bool HasLoopedToRank()
    {
        // Reading the flag clears it, so only the first caller after a finished count sees true.
        bool returnValue = rankLerpFinished;
        if (rankLerpFinished)
        {
            rankLerpFinished = false;
        }
        return returnValue;
    }

    private IEnumerator HideCoroutine()
    {
        yield return new WaitForSecondsRealtime(1.5f);

        // The animator gets 2 seconds after "Loaded" is set to play its exit before the root is
        // disabled.
        rootAC.SetBool("Loaded", true);

        yield return new WaitForSecondsRealtime(2.0f);

        rootAC.SetBool("Loaded", false);

        root.SetActive(false);
    }

    /// <summary>
    /// Sets the rankUp Background to given colours
    /// </summary>
    /// <param name="FGColor"></param>
    /// <param name="BGColor"></param>
    private void SetRankBGColor(Color FGColor, Color BGColor)
    {
        if (rankBG_Image.material.HasProperty("_ForegroundColor"))
        {
            rankBG_Image.material.SetColor("_ForegroundColor", FGColor);
        }
        if (rankBG_Image.material.HasProperty("_BackgroundColor"))
        {
            rankBG_Image.material.SetColor("_BackgroundColor", BGColor);
        }
    }

    /// <summary>
    /// Sets the rankUp Outline Color to the given one
    /// </summary>
    /// <param name="newColor"></param>
    private void SetRankTextColor(Color newColor)
    {
        //Set Title
        TextMeshProUGUI[] tmPro_t = rankMessageText.GetComponentsInChildren<TextMeshProUGUI>();
        if (tmPro_t.Length > 0)
        {
            foreach (TextMeshProUGUI t in tmPro_t)
            {
                if (t.fontMaterial.HasProperty("_UnderlayColor"))
                {
                    t.fontMaterial.SetColor("_UnderlayColor", newColor);
                }
            }
        }

        // Set Rank Number
        TextMeshProUGUI[] tmPro_r = rankText.GetComponentsInChildren<TextMeshProUGUI>();
        if (tmPro_r.Length > 0)
        {
            foreach (TextMeshProUGUI t in tmPro_r)
            {
                if (t.fontMaterial.HasProperty("_UnderlayColor"))
                {
                    t.fontMaterial.SetColor("_UnderlayColor", newColor);
                }
            }
        }
    }

    /// <summary>
    /// Uses a linear interpolation to step the text until it reaches the new, higher rank.
    /// Takes RANK_LERP_TIME to complete.
    /// </summary>
    private IEnumerator LerpRank(double oldRank, double newRank)
    {
        // Cleared at the start so a stale finish from an earlier run is not reported.
        rankLerpFinished = false;

        float percentage = 0f;
        double currentValue = 0;

        while (percentage < 1.0f)
        {
            if (oldRank != newRank)
            {
                // Interpolated as doubles; with old 25 and new 10, halfway shows 17.5 before
                // formatting.
                currentValue = MathUtilities.LerpDouble(oldRank, newRank, percentage);

                // Increment lerp
                percentage += Time.unscaledDeltaTime / RANK_LERP_TIME;

                // Set text
                rankText.text = StringUtilities.FormatRankOutput(currentValue);
            }
            else
            {
                // Increment lerp
                percentage += Time.unscaledDeltaTime / RANK_LERP_TIME;

                // Just set the new value
                rankText.text = StringUtilities.FormatRankOutput(newRank);
            }

            yield return null;
        }

        // Guarantee correct value
        rankText.text = StringUtilities.FormatRankOutput(newRank);

        // Set Event
        rankLerpFinished = true;
    }
}
