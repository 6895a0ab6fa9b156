using UnityEngine;
using EasyMobile;

/// <summary>
/// The queue flag lives only in memory, so a queued ask is lost when the app restarts.
/// </summary>
public static class RatingHandler
{
    #region Static Variables
    private static bool isRatingAskQueued = false;
    #endregion // Static Variables
    #region Static API
    /// <summary>
    /// Queues the rating ask so it is shown the next time the queue is checked.
    /// </summary>
    public static void QueueRatingAsk()
    {
        isRatingAskQueued = true;
    }
    /// <summary>
    /// Returns if a rating ask has been queued.
    /// </summary>
    public static bool IsRatingAskQueued()
    {
        return isRatingAskQueued;
    }
    
    /// <summary>
    /// Will show the rating pop up if possible when called. 
    /// A rating ask may not be possible if the user has opted not to see the 
    /// rate game pop up, has rated before, or has exceeded the amount of 
    /// times they are shown it. Will dequeue the rating ask so it does not
    /// display again.
    /// </summary>
    public static void ShowRateGamePopupIfPossible()
    {
        // Dequeued before the profile check, so an ask blocked by the profile is dropped, not
        // retried.
        isRatingAskQueued = false;
        CallCustomPopUpIfAvailable(); 
    }
    #endregion // Static API
    #region Platform Specific Calls

    private static void CallEasyMobilePopUpIfAvailable()
    { 
        if (StoreReview.CanRequestRating()) 
        { 
            RatingDialogContent content = new RatingDialogContent 
            ( 
                I2.Loc.LocalizationManager.GetTranslation("RatingDialog/Title"), 
                I2.Loc.LocalizationManager.GetTranslation("RatingDialog/Message"), 
                I2.Loc.LocalizationManager.GetTranslation("RatingDialog/LowRating"), 
                I2.Loc.LocalizationManager.GetTranslation("RatingDialog/HighRating"), 
                I2.Loc.LocalizationManager.GetTranslation("RatingDialog/Postpone"), 
                I2.Loc.LocalizationManager.GetTranslation("RatingDialog/Refuse"), 
                I2.Loc.LocalizationManager.GetTranslation("RatingDialog/Rate"), 
                I2.Loc.LocalizationManager.GetTranslation("RatingDialog/Cancel"), 
                I2.Loc.LocalizationManager.GetTranslation("RatingDialog/Feedback") 
            ); 

            StoreReview.RequestRating(content); 
        }        
    }
    private static void CallCustomPopUpIfAvailable()
    {
        // The profile blocks the ask when it is disabled, after the maximum number of asks, or
        // inside the cooling-off period.
        if (PlayerProfileHandler.GetRatingProfile().CanAskForRating())
        {
            CustomRatingPopUp ratingPopUp = StandardCanvasLoader.CreateCustomRatingPopUp();
            // The ask is only recorded in the callback, so a pop-up removed without Rate or
            // Dismiss is not counted.
            ratingPopUp.ListenForPopUpAddressed(CustomPopUpAddressed);
        }
    }
    private static void CustomPopUpAddressed(bool rated)
    {
        // Every answer counts as an ask, and only Rate disables further asks. The profile is saved
        // immediately.
        PlayerProfileHandler.GetRatingProfile().RecordRatingAsked();
        if (rated)
        {
            PlayerProfileHandler.GetRatingProfile().DisableRatingAsking();
        }
        PlayerProfileHandler.SavePlayerProfile();
    }
    #endregion // Platform Specific Calls
}
