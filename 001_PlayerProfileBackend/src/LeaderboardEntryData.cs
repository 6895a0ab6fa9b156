/*
 * A plain holder for one leaderboard row (rank, user id and score), which defaults to rank 0, the
 * text "null" and 0.
 */
using UnityEngine;

public class LeaderboardEntryData
{
    public int rank;
    public string userID;
    public float value;

    public LeaderboardEntryData()
    {
        rank = 0;
        userID = "null";
        value = 0.0f;
    }

    public LeaderboardEntryData(int playerRank, string playerName, float playerScore)
    {
        rank = playerRank;
        userID = playerName;
        value = playerScore;
    }
}
