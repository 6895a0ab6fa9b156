/*
 * Caches leaderboard results from EasyMobile GameServices in static fields and hands them out as
 * LeaderboardEntryData. The load methods start requests whose callbacks fill the player, rival and
 * top score caches, and null results are ignored. HasAllLeaderboardData reports when all three are
 * present and marks the cache as old, so the next GetLeaderboards call clears it and keeps the
 * player score as the previous one. A separate debug path builds a fake 25-entry board from the
 * player's longest distance travelled. The static calls need one instance, set in Start, to run
 * coroutines.
 */
using System.Collections;
using EasyMobile;
using UnityEngine;
using UnityEngine.SocialPlatforms;

public class LeaderboardHandler : MonoBehaviour
{
    private static LeaderboardHandler instance;
    private static Coroutine getPlayerDataCorutine;

    #region Leaderboards

    private static IScore playerScore;
    private static IScore[] rivalScores;
    private static IScore[] top20Scores;

    /// <summary>
    /// Kept so a refreshed player score can be compared with the one before it.
    /// </summary>
    private static IScore previousPlayerScore;

    /// <summary>
    /// Set whenever HasAllLeaderboardData finds a complete set; GetLeaderboards and
    /// Debug_GetLeaderboards clear the caches only when it is set.
    /// </summary>
    private static bool haveOldLeaderboardData = false;
    private static bool haveOldPlayerScoreData = false;

    /// <summary>
    /// Set by ReportScore and by debug generation; CheckIfScoreWasUpdated reads it and clears it.
    /// </summary>
    private static bool newHighScore = false;

    #endregion

    #region Fake Leaderboards

    private static LeaderboardEntryData debug_PlayerScore;
    private static LeaderboardEntryData debug_PreviousPlayerScore;
    private static LeaderboardEntryData[] debug_LeaderboardEntries;

    /// <summary>
    /// Number of rows in the fake board, and the upper bound for the debug range and rank.
    /// </summary>
    static int debug_LeaderboardEntryLength = 25;

    #endregion

    #region Unity Methods

    private void Start()
    {
        if (instance == null)
        {
            instance = this;
        }
        else if( instance != this)
        {
            // Only the duplicate component is destroyed, not its GameObject.
            Destroy(this);
        }
    }

    /// <summary>
    /// Guards every public entry point that needs the instance; when there is none, it logs an
    /// error and the caller returns without doing anything.
    /// </summary>
    private static bool CheckInstance()
    {
        if (instance == null)
        {
            Debug.LogError("There is no LeaderboardHandler instance.");
            return false;
        }

        return true;
    }

    #endregion

    #region Loading

    /// <summary>
    /// Clears the cached scores only after a complete set has been read, which sets
    /// haveOldLeaderboardData. Partial data is kept until then; the cleared player score becomes
    /// the previous one.
    /// </summary>
    public static void GetLeaderboards()
    {
        if (!CheckInstance())
        {
            return;
        }

        if (haveOldLeaderboardData)
        {
            previousPlayerScore = playerScore;
            playerScore = null;
            rivalScores = null;
            top20Scores = null;

            haveOldLeaderboardData = false;
            haveOldPlayerScoreData = false;
        }

        // The coroutine only waits for a player score to exist; it does not request one, so
        // LoadPlayerScore still has to be called to fill the cache.
        getPlayerDataCorutine = instance.StartCoroutine(GetPlayerDepentantData());
    }

    public void ReportScore(long scoreValue, string leaderboardName)
    {
        if (!CheckInstance())
        {
            return;
        }

        GameServices.ReportScore(scoreValue, leaderboardName);
        // The flag is raised as soon as the report is sent, without waiting for the service's
        // result.
        newHighScore = true;
    }

    public void LoadPlayerScore(string leaderboardName)
    {
        if (!CheckInstance())
        {
            return;
        }

        GameServices.LoadLocalUserScore(leaderboardName, OnPlayerScoreLoaded);
    }

    public void LoadRivalsLeaderboard(string leaderboardName, int totalNumOfScores, TimeScope timeScope, UserScope scope)
    {
        if (!CheckInstance())
        {
            return;
        }

        GameServices.LoadScores(leaderboardName, OnRivalsLeaderboardLoaded);
    }

    public void LoadTop20Loeaderboard(string leaderboardName, int startingRank, int totalNumOfScores, TimeScope timeScope, UserScope scope)
    {
        if (!CheckInstance())
        {
            return;
        }

        // Results arrive later in OnTop20LoeaderboardLoaded; until then top20Scores keeps its old
        // value or stays null.
        GameServices.LoadScores(leaderboardName, startingRank, totalNumOfScores, timeScope, scope, OnTop20LoeaderboardLoaded);
    }

    /// <summary>
    /// Null results are ignored, so the earlier cache stays. A current score moves to previous
    /// before it is replaced.
    /// </summary>
    private void OnPlayerScoreLoaded(string leaderboardName, IScore userScore)
    {
        if (userScore != null)
        {
            if (playerScore != null)
                previousPlayerScore = playerScore;
            playerScore = userScore;
        }
    }

    private void OnRivalsLeaderboardLoaded(string leaderboardName, IScore[] scores)
    {
        if (scores != null)
        {
            rivalScores = scores;
        }
    }

    private void OnTop20LoeaderboardLoaded(string leaderboardName, IScore[] scores)
    {
        if (scores != null)
        {
            top20Scores = scores;
        }
    }

    #endregion

    #region Get Data

    /// <summary>
    /// Has a side effect: each true result sets haveOldPlayerScoreData. WaitUntil calls this once
    /// per frame.
    /// </summary>
    public static bool HasPlayerScore()
    {
        if (playerScore != null)
        {
            haveOldPlayerScoreData = true;
            return true;
        }

        return false;
    }

    private static IEnumerator GetPlayerDepentantData()
    {
        yield return new WaitUntil(HasPlayerScore);
    }

    public static bool HasAllLeaderboardData()
    {
        // True either for a complete real set or for generated debug data. Each true result also
        // marks the cache as old, so polling this is what lets the next GetLeaderboards clear it.
        if ((playerScore != null && rivalScores != null && top20Scores != null) || (debug_PlayerScore != null && debug_LeaderboardEntries != null))
        {
            haveOldLeaderboardData = true;
            return true;
        }

        return false;
    }

    public static LeaderboardEntryData GetPlayerLeaderboardEntry()
    {
        if (playerScore != null)
        {
            // The user id slot is filled with the score's leaderboardID, whereas the rival and top
            // rows below use userID.
            return new LeaderboardEntryData(playerScore.rank, playerScore.leaderboardID, playerScore.value);
        }
        else
        {
            return new LeaderboardEntryData();
        }
    }

    public static LeaderboardEntryData GetPreviousLeaderboardEntry()
    {
        if (previousPlayerScore != null)
        {
            return new LeaderboardEntryData(previousPlayerScore.rank, previousPlayerScore.leaderboardID, previousPlayerScore.value);
        }
        else
        {
            return new LeaderboardEntryData();
        }
    }

    public static LeaderboardEntryData[] GetRivalLeaderboardEntries()
    {
        // Returns an empty array, never null, when nothing has loaded, so callers can loop over it
        // directly.
        LeaderboardEntryData[] leaderboardEntries = new LeaderboardEntryData[0];

        if(rivalScores != null)
        {
            leaderboardEntries = new LeaderboardEntryData[rivalScores.Length];
            for(int i = 0; i < rivalScores.Length; i++)
            {
                leaderboardEntries[i] = new LeaderboardEntryData(rivalScores[i].rank, rivalScores[i].userID, rivalScores[i].value);
            }
        }

        return leaderboardEntries;
    }

    public static LeaderboardEntryData[] GetTop20LeaderboardEntries()
    {
        LeaderboardEntryData[] leaderboardEntries = new LeaderboardEntryData[0];

        if (top20Scores != null)
        {
            leaderboardEntries = new LeaderboardEntryData[top20Scores.Length];
            for (int i = 0; i < top20Scores.Length; i++)
            {
                leaderboardEntries[i] = new LeaderboardEntryData(top20Scores[i].rank, top20Scores[i].userID, top20Scores[i].value);
            }
        }

        return leaderboardEntries;
    }

    /// <summary>
    /// Read-once: returns true once after each report or debug generation, then false until the
    /// flag is set again.
    /// </summary>
    public static bool CheckIfScoreWasUpdated()
    {
        bool hasUpdate = newHighScore;

        if (newHighScore)
        {
            newHighScore = false;
        }

        return hasUpdate;
    }

    #endregion

    #region Fake Data

    /// <summary>
    /// Debug refresh: clears the real caches if a complete set was seen, keeps the last fake player
    /// row as the previous one (or a default row on the first run), then builds a new board.
    /// </summary>
    public static void Debug_GetLeaderboards()
    {
        if (haveOldLeaderboardData)
        {
            playerScore = null;
            rivalScores = null;
            top20Scores = null;

            haveOldLeaderboardData = false;
        }

        if(debug_PlayerScore != null)
        {
            debug_PreviousPlayerScore = debug_PlayerScore;
        }
        else
        {
            debug_PreviousPlayerScore = new LeaderboardEntryData();
        }

        Debug_GenerateScores();
    }

    private static void Debug_GenerateScores()
    {
        debug_LeaderboardEntries = new LeaderboardEntryData[debug_LeaderboardEntryLength];

        float debugPlayerValue = PlayerProfileHandler.GetPlayerProfile_FruitStats().GetLongestDistanceTravelled();
        // Random rank from 0 to 24; the player's row sits at that index.
        int debugPlayerRank = Random.Range(0, debug_LeaderboardEntryLength);
        debug_PlayerScore = new LeaderboardEntryData(debugPlayerRank, "PLAYER", debugPlayerValue);
        newHighScore = true;

        for (int i = 0; i < debug_LeaderboardEntryLength; i++)
        {
            if (i != debug_PlayerScore.rank)
            {
                // Values fall by one per rank around the player's value. With a player value of
                // 100 at rank 5, rank 3 gets 102 and rank 7 gets 98.
                float debugEntryValue = debugPlayerValue + (debugPlayerRank - i);
                LeaderboardEntryData debugEntryData = new LeaderboardEntryData(i, "debugplayer" + (i + 1), debugEntryValue);

                debug_LeaderboardEntries[i] = debugEntryData;
            }
            else
            {
                // The player's slot holds a copy of the player row, not the same object.
                debug_LeaderboardEntries[i] = new LeaderboardEntryData(debug_PlayerScore.rank, debug_PlayerScore.userID, debug_PlayerScore.value);
            }
        }
    }

    public static LeaderboardEntryData Debug_GetPlayerLeaderboardEntry()
    {
        return debug_PlayerScore;
    }

    public static LeaderboardEntryData Debug_GetPreviousPlayerLeaderboardEntry()
    {
        return debug_PreviousPlayerScore;
    }

    /// <summary>
    /// Needs Debug_GetLeaderboards to have built the entries first. The window is centred on
    /// startingRank and shifted to fit the board: rank 2 with 10 entries runs -3..7, shifted to
    /// 0..10; rank 23 with 10 entries runs 18..28, shifted to 15..25.
    /// </summary>
    public static LeaderboardEntryData[] Debug_GetRangeOfLeaderboardEntries(int startingRank, int totalEntryNum)
    {
        LeaderboardEntryData[] entriesFound = new LeaderboardEntryData[totalEntryNum];

        int debugIterator = 0;

        int startingIndex = startingRank - (totalEntryNum / 2);
        int endingIndex = startingRank + (totalEntryNum / 2);
        if(startingIndex < 0)
        {
            endingIndex += Mathf.Abs(startingIndex);
            startingIndex = 0;
        }
        if(endingIndex >= debug_LeaderboardEntryLength)
        {
            startingIndex -= (endingIndex - debug_LeaderboardEntryLength);
            endingIndex = debug_LeaderboardEntryLength;
        }
        // Asking for more rows than the board holds returns the whole board in rank order.
        if(totalEntryNum > debug_LeaderboardEntryLength)
        {
            totalEntryNum = debug_LeaderboardEntryLength;
            entriesFound = new LeaderboardEntryData[totalEntryNum];
            startingIndex = 0;
            endingIndex = totalEntryNum;
        }

        for (int i = startingIndex; i < endingIndex; i++)
        {
            entriesFound[debugIterator] = debug_LeaderboardEntries[i];
            debugIterator++;
        }

        return entriesFound;
    }

    #endregion
}
