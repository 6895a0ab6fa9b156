/*
 * Lazily loads one shared challenge dictionary, then pairs a player's saved progress for a fruit
 * type with the matching level definition.
 */
using UnityEngine;

/// <summary>
/// Loads appropriate ChallengeDictionary, then passes info from it to the appropriate clients.
/// </summary>
public class ChallengeHandler : MonoBehaviour
{
    private static ChallengeDictionary challengeDictionary;

    public static void DictionaryCheck()
    {
        // Loads only on first use; later calls reuse the cached static dictionary.
        if (challengeDictionary == null)
        {
            challengeDictionary = AssetLoader.LoadChallengeDictionary();
        }
    }

    public static ChallengeLevelInfo GetChallengeInfo(FruitTypes fruitType)
    {
        DictionaryCheck();
        // The player's current level for this fruit selects the level definition fetched next.
        ChallengeLevelProgress progress = PlayerProfileHandler.GetChallengeProfile().GetProgress(fruitType);
        ChallengeLevel level = challengeDictionary.GetLevel(progress.GetCurrentLevel(), fruitType);
        ChallengeLevelInfo info = new ChallengeLevelInfo(progress, level);
        return info;
    }

}
