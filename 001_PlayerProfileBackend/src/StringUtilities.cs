/*
 * Builds rich-text strings for TextMeshPro labels: sprite tags for currency, rank and fruit icons,
 * color tags built from fixed hex codes, and compact text for numbers and times. Money, scrap,
 * premium and rank amounts all go through ShortenNumber, and the icon and insufficient variants
 * wrap its result, so changing ShortenNumber changes every amount these methods format. Two label
 * colors are parsed from hex on first use and cached in static fields guarded by flags. The other
 * colors go straight into markup. Some methods are extension methods on string or TextMeshProUGUI.
 */
using TMPro;
using UnityEngine;

public static class StringUtilities
{
    /// <summary>
    /// These sprite tags only draw when the label's sprite asset has a sprite with the matching
    /// name. The gap constant goes between an icon and its number.
    /// </summary>
    public const string RICHTEXT_PREMIUMCURRENCYICON = "<sprite name=\"premium\">";
    public const string RICHTEXT_CURRENCYICON = "<sprite name=\"money\">";
    public const string RICHTEXT_SCRAPICON = "<sprite name=\"scrap\">";
    public const string RICHTEXT_ICONLEADINGGAP = " ";
    public const string RICHTEXT_ADICON = "<sprite name=\"ad\">";
    public const string RICHTEXT_TREELEVEL = "<sprite name=\"treelevel\">";
    public const string RICHTEXT_FRUITICON = "<sprite name=\"fruit\">";
    public const string RICHTEXT_FRUITLEVEL = "<sprite name=\"fruitlevel\">";
    public const string RICHTEXT_FRUITVALUE = "<sprite name=\"fruitvalue\">";
    public const string RICHTEXT_CANNONLEVEL = "<sprite name=\"cannonlevel\">";
    public const string RICHTEXT_CANNONRANGE = "<sprite name=\"cannonrange\">";
    public const string RICHTEXT_RANKICON = "<sprite name=\"rank\">";
    public const string RICHTEXT_RANKFIRSTICON = "<sprite name=\"rankfirst\">";
    public const string RICHTEXT_RANKSECONDICON = "<sprite name=\"ranksecond\">";
    public const string RICHTEXT_RANKTHIRDICON = "<sprite name=\"rankthird\">";
    /// <summary>
    /// Private hex codes used in color tags. Two of them are also parsed into Color values further
    /// down.
    /// </summary>
    const string COLOR_HEX_INSUFFICIENT = "#FF2E2E";
    const string COLOR_HEX_NOTINTERACTABLE = "#592A1D";
    const string COlOR_HEX_POSITIVE_VALUE_GAIN = "#C6DE5D";
    const string COLOR_HEX_HIGHLIGHT = "#D4EF62";
    const string COLOR_HEX_TUTORIAL = "#7A3B36";
    const string COLOR_HEX_TUTORIALHIGHLIGHT = "#529E92";
    const string COLOR_HEX_COMMONTEXT = "#CFD2C0";
    const string COLOR_HEX_RARETEXT = "#67E5F0";
    const string COLOR_HEX_EPICTEXT = "#F47FAD";
    const string COLOR_HEX_LEGENDARYTEXT = "#FFCE6C";
    const string RICHTEXT_ALLCAPS_END = "</allcaps>";
   
    /// <summary>
    /// Each flag records that its color has already been parsed, so the parse runs only on the
    /// first use.
    /// </summary>
    static Color notInteractableColor;
    static bool isNotInteractableColorSet;
    static Color insufficentFundsColor;
    static bool isInsufficentFundsColorSet;

    /// <summary>
    /// Returns a new string and leaves the input unchanged.
    /// </summary>
    public static string SpaceCamelCase(this string input)
    {
        string output = string.Empty;
        InsertSpacesBeforeCaps(input, ref output);
        return output;
    }
    static void InsertSpacesBeforeCaps(string input, ref string output)
    {
        foreach (char c in input)
        {
            // Every uppercase letter gets a space in front of it, the first character included, so
            // "FruitTree" becomes " Fruit Tree" with a leading space.
            if (char.IsUpper(c))
                output += ' ';
            output += c;
        }
    }
    public static void ClearTMProColor(this TextMeshProUGUI target)
    {
        // Unity's bool check on the component also skips destroyed labels. The color is only
        // written when it is not already white.
        if (target && target.color != Color.white)
        {
            target.color = Color.white;
        }
    }

    static void CheckNotInteractableColor()
    {
        if (!isNotInteractableColorSet)
        {
            // The parse result is not checked. The flag is set either way, so this runs only once.
            ColorUtility.TryParseHtmlString(COLOR_HEX_NOTINTERACTABLE, out notInteractableColor);
            isNotInteractableColorSet = true;
        }
    }
    /// <summary>
    /// The string overload wraps text in a color tag. The extension overload below tints the whole
    /// label through its color property instead.
    /// </summary>
    public static string FormatNotInteractable(string input)
    {
        return $"<color={COLOR_HEX_NOTINTERACTABLE}>" + input + "</color>";
    }
    public static void FormatNotInteractable(this TextMeshProUGUI target)
    {
        CheckNotInteractableColor();
        if (target)
        {
            target.color = notInteractableColor;
        }
    }
    public static string OutputHighlightedString(string input)
    {
        return "<uppercase><color=" + COLOR_HEX_HIGHLIGHT + ">" + input + "</color></uppercase>";
    }
    public static string FormatValueAddColor(string input)
    {
        return $"<color={COlOR_HEX_POSITIVE_VALUE_GAIN}>" + input + "</color>";
    }
    public static string FormatRarityColorText(FruitRarity rarity, string input)
    {
        switch (rarity)
        {
            case FruitRarity.Common:
                return $"<color={COLOR_HEX_COMMONTEXT}>" + input + "</color>";
            case FruitRarity.Epic:
                return $"<color={COLOR_HEX_EPICTEXT}>" + input + "</color>";
            case FruitRarity.Rare:
                return $"<color={COLOR_HEX_RARETEXT}>" + input + "</color>";
            case FruitRarity.Legendary:
                return $"<color={COLOR_HEX_LEGENDARYTEXT}>" + input + "</color>";
        }
        // Reached only by a rarity that has no case above, which gets a warning and its text back
        // with no color tag.
        Debug.LogWarning("No Color set up for " + rarity);
        return input;
    }

    public static Color GetColorOfFruitRarity(FruitRarity rarity)
    {
        // A rarity with no case returns this default Color, whose components are all zero.
        Color target = new Color();
        switch (rarity)
        {
            case FruitRarity.Common:
                ColorUtility.TryParseHtmlString(COLOR_HEX_COMMONTEXT, out target);
                break;
            case FruitRarity.Epic:
                ColorUtility.TryParseHtmlString(COLOR_HEX_EPICTEXT, out target);
                break;
            case FruitRarity.Rare:
                ColorUtility.TryParseHtmlString(COLOR_HEX_RARETEXT, out target);
                break;
            case FruitRarity.Legendary:
                ColorUtility.TryParseHtmlString(COLOR_HEX_LEGENDARYTEXT, out target);
                break;
        }
        return target;
    }

    public static string GetFruitTypeLocalizationTerm(FruitTypes fruitType)
    {
        // The key is built from the enum member's name, so renaming a FruitTypes member changes
        // the localization key it looks up.
        return "FruitTypes/" + fruitType.ToString();
    }

    public static string FormatTrickPointsOutput(float value)
    {
        // N0 rounds to a whole number and adds the current culture's group separators. For
        // example, 12345.6 becomes 12,346 in an English culture.
        return value.ToString("N0") + "pts";
    }
    public static string FormatDistanceOutput(float value)
    {
        return value.ToString("N0") + "m";
    }
    /// <summary>
    /// Index 0 is used after one division by 1000, index 1 after two, and so on. Divisions beyond
    /// the table's length log an error and keep the last suffix.
    /// </summary>
    public static readonly string[] NUMBER_SUFFIXES = { "K", "M", "B", "T", "aa", "bb", "cc", "dd", "ee" };
    static string ShortenNumber(double value)
    {
        string suffix = string.Empty;
        int suffixIndex = 0;
        // Unshortened values may reach 9999, but once a suffix is applied the loop stops at 999.
        // So 12345 becomes 12.345 K, and 1500000 becomes 1500 K and then 1.5 M.
        while (value > 9999 || (suffixIndex > 0) && value > 999)
        {
            value /= 1000;
            suffixIndex++;
            if (suffixIndex <= NUMBER_SUFFIXES.Length)
                suffix = NUMBER_SUFFIXES[suffixIndex - 1];
            else
            {
                Debug.LogError("Number too large to display properly");
            }
        }
        string decimalPlaces = "N0";
        // Two-digit shortened values and fractions between 0 and 1 use the culture's default
        // decimal places. For example, 12.345 K shows as 12.35 K in an English culture.
        if ((suffixIndex > 0 && value < 100) || (value < 1 && value > 0))
        {
            decimalPlaces = "N";
        }
        return RICHTEXT_ALLCAPS_END + value.ToString(decimalPlaces) + " " + suffix;
    }
    public static string GetShortenedTimeString(System.TimeSpan timeSpan)
    {
        // Casting TotalSeconds to ulong drops the fractional seconds.
        return GetShortenedTimeString((ulong)timeSpan.TotalSeconds);
    }
    public static string GetShortenedTimeString(ulong t)
    {
        string s = string.Empty;
        const int S_IN_DAY = 86400;
        const int S_IN_HOUR = 3600;
        const int S_IN_MINUTE = 60;
        // Only the largest whole unit is shown, using integer division: 90000 seconds gives 1d and
        // 7200 gives 2h.
        if (t / S_IN_DAY >= 1)
        {
            s = (t / S_IN_DAY).ToString("0")+ "d";
        }
        else if (t / S_IN_HOUR >= 1)
        {
            s = (t / S_IN_HOUR).ToString("0") + "h";
        }
        else if (t % S_IN_HOUR / 99f >= 1)
        {
            s = (t % S_IN_HOUR / (float)S_IN_MINUTE).ToString("0") + "m";
        }
        else
        {
            s = (t % S_IN_HOUR).ToString("0") + "s";
        }
        return s;
    }

    #region cash

    public static string FormatMoneyOutputWithoutIcon(double value)
    {
        return ShortenNumber(value);
    }
    public static string FormatMoneyOutput(double value)
    {
        string s = StringUtilities.RICHTEXT_CURRENCYICON + RICHTEXT_ICONLEADINGGAP;
        s += FormatMoneyOutputWithoutIcon(value);
        return s;
    }

    #endregion
    #region rank

    public static string FormatRankOutput(double rank)
    {
        string s;
        // Ranks 1 to 3 get their own icons and every other rank gets the generic one. Rank numbers
        // are shortened like money, so 15000 shows as 15.00 K in an English culture.
        if (rank == 1)
        {
            s = RICHTEXT_RANKFIRSTICON;
        }
        else if (rank == 2)
        {
            s = RICHTEXT_RANKSECONDICON;
        }
        else if (rank == 3)
        {
            s = RICHTEXT_RANKTHIRDICON;
        }
        else
        {
            s = RICHTEXT_RANKICON;

        }
        s += RICHTEXT_ICONLEADINGGAP;
        s += FormatMoneyOutputWithoutIcon(rank);
        return s;
    }
    public static string FormatRankIconOutput(double rank)
    {
        string s;
        // Unlike FormatRankOutput, this counts ranks from zero: 0 gets the first-place icon and 2
        // gets the third.
        if (rank == 0)
        {
            s = RICHTEXT_RANKFIRSTICON;
        }
        else if (rank == 1)
        {
            s = RICHTEXT_RANKSECONDICON;
        }
        else if (rank == 2)
        {
            s = RICHTEXT_RANKTHIRDICON;
        }
        else
        {
            s = RICHTEXT_RANKICON;
        }
        return s;
    }

    #endregion

    #region insufficient
    static void CheckInsufficentFundsColor()
    {
        if (!isInsufficentFundsColorSet)
        {
            // Parsed once on first use, like the not-interactable color.
            ColorUtility.TryParseHtmlString(COLOR_HEX_INSUFFICIENT, out insufficentFundsColor);
            isInsufficentFundsColorSet = true;
        }
    }
    public static void FormatInsufficentFundsColor(TextMeshProUGUI target)
    {
        CheckInsufficentFundsColor();
        if (target)
        {
            target.color = insufficentFundsColor;
        }
    }
    public static string FormatMoneyOutput_Insufficient(double value)
    {
        // The color tag wraps the icon as well as the amount.
        return $"<color={COLOR_HEX_INSUFFICIENT}>"
            + FormatMoneyOutput(value)
            + "</color>";
    }
    public static string FormatScrapOutputWithoutIcon(int value)
    {
        // The int is widened to double, so scrap amounts shorten the same way money does.
        return ShortenNumber(value);
    }
    public static string FormatScrapOutput(int value)
    {
        string s = StringUtilities.RICHTEXT_SCRAPICON + RICHTEXT_ICONLEADINGGAP;
        s += FormatScrapOutputWithoutIcon(value);
        return s;
    }
    public static string FormatScrapOutput_Insufficient(int value)
    {
        return $"<color={COLOR_HEX_INSUFFICIENT}>"
            + FormatScrapOutput(value)
            + "</color>";
    }
    public static string FormatPremiumOutputWithoutIcon(int value)
    {
        return ShortenNumber(value);
    }
    public static string FormatPremiumOutput(int value)
    {
        return StringUtilities.RICHTEXT_PREMIUMCURRENCYICON + RICHTEXT_ICONLEADINGGAP + FormatPremiumOutputWithoutIcon(value);
    }
    public static string FormatPremiumOutput_Insufficient(int value)
    {
        return $"<color={COLOR_HEX_INSUFFICIENT}>"
            + FormatPremiumOutput(value)
            + "</color>";
    }
    #endregion
}
