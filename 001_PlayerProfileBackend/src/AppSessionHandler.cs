/*
 * Splits app use into sessions for analytics. Start subscribes the reporting methods and raises
 * the first begin. Leaving the app stops the stopwatch and stamps the UTC time. Returning compares
 * the gap, and after more than 60 seconds away it ends the old session and begins a new one.
 * Quitting raises only session end.
 */
using System.Diagnostics;

using UnityEngine;
using System;

using DateTime = System.DateTime;

public class AppSessionHandler : MonoBehaviour {
    public delegate void Callback();
    private static event Callback OnSessionBegin;
    private static event Callback OnSessionEnd;

	/// <summary>
	/// Null while the app is in front and cleared after each check, so a return that fires both
	/// pause and focus triggers one comparison.
	/// </summary>
	private DateTime? timeOnLossOfFocusOrPause = null;

	Stopwatch stopwatch = new Stopwatch ();
    int maxAwayTimeForASession = 60;//seconds

	public static void OnSessionBegin_AddListener(Callback callback) {
		OnSessionBegin += callback;
	}

	public static void OnSessionBegin_RemoveListener(Callback callback) {
		if (OnSessionBegin != null) {
			OnSessionBegin -= callback;
		}
	}

	public static void OnSessionEnd_AddListener(Callback callback) {
		OnSessionEnd += callback;
	}

	public static void OnSessionEnd_RemoveListener(Callback callback) {
		if (OnSessionEnd != null) {
			OnSessionEnd -= callback;
		}
	}

	// Use this for initialization
	void Start () {
        OnSessionBegin_AddListener(ReportingOnSessionBegin);
        OnSessionEnd_AddListener(ReportingOnSessionClose);

        if (OnSessionBegin != null) {
			OnSessionBegin ();
		}
	}


	void OnApplicationPause(bool pause)
	{
        if (pause) {
			LeavingApp();
        }
        else {
			ReturningToApp();
        }
	}

	void OnApplicationFocus(bool focus)
	{
        if (!focus) {
			LeavingApp();
        }
        else {
			ReturningToApp();
        }
    }

    void OnApplicationQuit()
    {
        if (OnSessionEnd != null)
        {
            OnSessionEnd();
        }
    }

    void LeavingApp()
    {
        stopwatch.Stop();
        timeOnLossOfFocusOrPause = DateTime.UtcNow;
    }

    void ReturningToApp()
    {
        // Runs before the stopwatch restarts, so a session closed here reports foreground time
        // without the away gap.
        CheckIfNewSession();
        stopwatch.Start();
    }

    void CheckIfNewSession()
    {        
        if (timeOnLossOfFocusOrPause.HasValue)
        {
            DateTime currentTime = DateTime.UtcNow;
            TimeSpan t = currentTime.Subtract(timeOnLossOfFocusOrPause.Value);

            // Example: 90 s away exceeds 60, so the session closes and reopens; 30 s away
            // continues it.
            if (t.TotalSeconds > maxAwayTimeForASession)
            {
                if (OnSessionEnd != null)
                {
                    OnSessionEnd();
                }

                if (OnSessionBegin != null)
                {
                    OnSessionBegin();
                }
            }
            
            timeOnLossOfFocusOrPause = null;
        }
    }

    void ReportingOnSessionBegin()
    {
        AnalyticsHandler.SessionOpen_LocalTime(System.DateTime.Now);
        // Replaces the stopwatch, so the later Start in ReturningToApp leaves the new running one
        // as is.
        stopwatch = Stopwatch.StartNew();
        ResetCompostCount();
    }

    void ReportingOnSessionClose()
    {
        AnalyticsHandler.SessionClose((int)stopwatch.Elapsed.TotalSeconds, compostCount);
    }

    /// <summary>
    /// Static, counted across the whole session and zeroed when each one begins.
    /// </summary>
    static int compostCount = 0;
    public static void IncreaseCompostCount()
    {
        compostCount++;
    }
    void ResetCompostCount() {
        compostCount = 0;
    }
}
