/*
 * Shows a queued rating prompt when the object starts; CheckForRatingAsk can also be called again
 * later.
 */
using UnityEngine;

public class RatingAskIfQueued : MonoBehaviour
{
    private const int ASK_FOR_RATING_RATE = 3;

    private void Start()
    {
        CheckForRatingAsk();
    }
    public void CheckForRatingAsk()
    {
        if (RatingHandler.IsRatingAskQueued())
        {
            RatingHandler.ShowRateGamePopupIfPossible();
        }
    }
}
