using System;
using UnityEngine;

/// <summary> Various helper functions for manipulating time. </summary>
public static class DateTimeUtilities
{
    #region STATIC_METHODS

    /// <summary> Returns a string representing the current Universal Coordinated Time (UTC). </summary>
    public static string GetDateTime()
    {
        // Uses the current culture's format. Parsing it back in
        // DifferenceBetweenDateTimesInSeconds depends on that culture matching.
        return DateTime.UtcNow.ToString();
    }

	/// <summary> Returns the difference between the two dates in seconds. </summary>
	public static ulong DifferenceBetweenDateTimesInSeconds(string dateTime1, string dateTime2)
    {
        DateTime firstTime;
        if (!DateTime.TryParse(dateTime1, out firstTime))
        {
            Debug.LogError("Did not recognize dateTime1 string as a DateTime format." + Environment.NewLine + "dateTime1 = " + dateTime1);
            // If either string fails to parse, the result is 0, the same value as two equal times.
            return 0;
        }
        DateTime secondTime;
        if (!DateTime.TryParse(dateTime2, out secondTime))
        {
            Debug.LogError("Did not recognize dateTime2 string as a DateTime format." + Environment.NewLine + "dateTime2 = " + dateTime2);
            return 0;
        }
        // The fraction of a second is dropped. If the second time is earlier (the clock was set
        // back), the result is 0.
        return (ulong)Math.Max(0d, (secondTime.Subtract(firstTime)).TotalSeconds);
    }

    #endregion // STATIC_METHODS
}
