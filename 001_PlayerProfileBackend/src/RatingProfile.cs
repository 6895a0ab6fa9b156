using UnityEngine;

/// <summary>
/// Container class to hold player preferences for whether or not to ask for a rating.
/// </summary>
public class RatingProfile
{

    #region Serialized Variables
    const int MAX_NUMBER_OF_ASKS = 10; 
    const int COOLING_OFF_PERIOD_IN_DAYS = 5;
    bool ratingAskDisabled;
    bool hasAskedForRating;
    int numberOfAsks;
    System.DateTime timeOfLastAsk;
    #endregion // Serialized Variables

    #region API
    /// <summary>
    /// The rate game action is only allowed to happen once every 5 days
    /// and the player has opted not to stop showing the rate game.
    /// </summary>
    public bool CanAskForRating()
    {
        if (ratingAskDisabled) 
        { 
            return false; 
        }
        if (numberOfAsks >= MAX_NUMBER_OF_ASKS)
        {
            return false;
        }
        // Example: a last ask 4 days 23 hours ago gives 4 days, which is under 5, so asking is
        // blocked.
        if (DaysSinceLastAsk() < COOLING_OFF_PERIOD_IN_DAYS) { return false; }
        return true;
    }
    /// <summary>
    /// Disable the game's ability to ask for a rating.
    /// </summary>
    public void DisableRatingAsking()
    {
        ratingAskDisabled = true;
    }
    /// <summary>
    /// Will record that the game asked for a rating.
    /// </summary>
    public void RecordRatingAsked()
    {
        hasAskedForRating = true;
        numberOfAsks++;
        timeOfLastAsk = System.DateTime.UtcNow;
    }
    /// <summary>
    /// Returns the days since the last rating ask, or the cooling off period if the game has never asked.
    /// </summary>
    private int DaysSinceLastAsk()
    {
        if (hasAskedForRating)
        {
            // TimeSpan.Days truncates to whole days.
            return (System.DateTime.UtcNow - timeOfLastAsk).Days;
        }
        else
        {
            // Never asked, so it returns exactly the period and the cooling-off check passes.
            return COOLING_OFF_PERIOD_IN_DAYS;
        }
    }
    #endregion // API
    #region Save Data
    public SaveChunk GetSavableChunk()
    {
        SaveChunk saveChunk = new SaveChunk();
        // bool.GetHashCode gives 1 for true and 0 for false. LoadFromChunk reads these back with
        // "> 0".
        saveChunk.UpdateData("ratingAskDisabled", ratingAskDisabled.GetHashCode());
        saveChunk.UpdateData("hasAskedForRating", hasAskedForRating.GetHashCode());
        saveChunk.UpdateData("numberOfAsks", numberOfAsks);
        // Stored as text in the current culture format. If TryParse fails on load, the existing
        // value is kept.
        saveChunk.UpdateData("timeOfLastAsk", timeOfLastAsk.ToString());
        return saveChunk;
    }
    public void LoadFromChunk(SaveChunk saveChunk)
    {
        int loadedValue = 0;
        if (saveChunk.GetData("ratingAskDisabled", ref loadedValue))
        {
            ratingAskDisabled = loadedValue > 0;
        }
        if (saveChunk.GetData("hasAskedForRating", ref loadedValue))
        {
            hasAskedForRating = loadedValue > 0 ;
        }
        saveChunk.GetData("numberOfAsks", ref numberOfAsks);
        string saveString = string.Empty;
        if (saveChunk.GetData("timeOfLastAsk", ref saveString))
        {
            System.DateTime time;
            if (System.DateTime.TryParse(saveString, out time))
            {
                timeOfLastAsk = time;
            }
        }
        
    }
    #endregion // Save Data
}
