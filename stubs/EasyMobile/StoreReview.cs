// Stand-in for the EasyMobile plugin (store review): a rating request is logged.
using UnityEngine;

namespace EasyMobile
{
    public class RatingDialogContent
    {
        /// <summary>Only the title and message are kept; the stand-in shows no buttons.</summary>
        public RatingDialogContent(string title, string message, string lowRatingMessage, string highRatingMessage,
            string postponeButtonText, string refuseButtonText, string rateButtonText, string cancelButtonText, string feedbackButtonText)
        {
            Title = title;
            Message = message;
        }

        public string Title { get; private set; }
        public string Message { get; private set; }
    }

    public static class StoreReview
    {
        // The stand-in store sets no limit on rating requests.
        public static bool CanRequestRating()
        {
            return true;
        }

        public static void RequestRating(RatingDialogContent content)
        {
            Debug.Log("EasyMobile: rating requested: " + (content == null ? "(default dialog)" : content.Title + " / " + content.Message));
        }
    }
}
