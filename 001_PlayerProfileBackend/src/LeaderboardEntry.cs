/*
 * Fills one leaderboard row's text fields from a zero-based rank, a player name and a highest
 * distance, using StringUtilities formatting.
 */
using TMPro;
using UnityEngine;

public class LeaderboardEntry : MonoBehaviour
{

    #region Public Serialized Fields
    public TextMeshProUGUI playerNameTextMesh;
    public TextMeshProUGUI playerRankTextMesh;
    public TextMeshProUGUI distanceTextMesh;
    #endregion

    // INIT ------------------------------------------------------------------------------------------------
    #region Initialization
    public void SetLeaderboardData(int playerRank, string playerName, float highestDistance)
    {
        // Ranks 0 to 2 get an icon in the separate rank field; if that field is unassigned they
        // fall back to the numbered name below.
        if (playerRank < 3 && playerRank >= 0 && playerRankTextMesh != null)
        {
            playerRankTextMesh.text = StringUtilities.FormatRankIconOutput(playerRank);
            playerNameTextMesh.text = playerName;
        }
        else
        {
            // Shows the rank one-based in front of the name; for example, rank 5 becomes "6. "
            // followed by the name.
            playerNameTextMesh.text = (playerRank + 1) + ". " + playerName;
        }

        distanceTextMesh.text = StringUtilities.FormatDistanceOutput(highestDistance);
    }
    #endregion
}
