/*
 * Holds string identifiers for achievements and one event in two static classes; as const fields
 * their values are copied into calling code at compile time, so an edit here only takes effect
 * where callers are rebuilt.
 */
using UnityEngine;

/// <summary>
/// Fifteen achievement identifiers, the same count as AchievementTypes members, though nothing here
/// maps one to the other.
/// </summary>
public static class EM_GPGSIds
{
    public const string achievement_hoowee_thats_a_tree = "YOUR_ACHIEVEMENT_ID_HOOWEE_THATS_A_TREE";
    public const string achievement_aww_shucks = "YOUR_ACHIEVEMENT_ID_AWW_SHUCKS";
    public const string achievement_green_tumbs = "YOUR_ACHIEVEMENT_ID_GREEN_TUMBS";
    public const string achievement_dat_packs_a_punch = "YOUR_ACHIEVEMENT_ID_DAT_PACKS_A_PUNCH";
    public const string achievement_yer_first_dollar = "YOUR_ACHIEVEMENT_ID_YER_FIRST_DOLLAR";
    public const string achievement_crusin_for_a_brusin = "YOUR_ACHIEVEMENT_ID_CRUSIN_FOR_A_BRUSIN";
    public const string achievement_so_dern_close = "YOUR_ACHIEVEMENT_ID_SO_DERN_CLOSE";
    public const string achievement_yee_haw_legendary = "YOUR_ACHIEVEMENT_ID_YEE_HAW_LEGENDARY";
    public const string achievement_new_tractr_smell = "YOUR_ACHIEVEMENT_ID_NEW_TRACTR_SMELL";
    public const string achievement_rollin_in_it = "YOUR_ACHIEVEMENT_ID_ROLLIN_IN_IT";
    public const string achievement_them_those_aliens = "YOUR_ACHIEVEMENT_ID_THEM_THOSE_ALIENS";
    public const string achievement_lookit_this_here_harvest = "YOUR_ACHIEVEMENT_ID_LOOKIT_THIS_HERE_HARVEST";
    public const string achievement_fruits_of_yer_labr = "YOUR_ACHIEVEMENT_ID_FRUITS_OF_YER_LABR";
    public const string achievement_bail = "YOUR_ACHIEVEMENT_ID_BAIL";
    public const string achievement_ground_beef = "YOUR_ACHIEVEMENT_ID_GROUND_BEEF";
}

/// <summary>
/// Event identifiers kept apart from achievement ones; only the welcome event is declared.
/// </summary>
public static class GPGSIds
{
    public const string event_welcome = "YOUR_EVENT_ID_WELCOME";
}
