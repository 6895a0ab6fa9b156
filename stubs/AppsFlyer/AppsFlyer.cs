// Stand-in for the AppsFlyer SDK (AppsFlyer): settings and events are printed to the console and nothing is sent.
using System.Collections.Generic;
using System.Text;
using UnityEngine;

/// <summary>
/// Only logs each call; trackRichEvent writes the event name, then each value as a space-separated
/// key=value pair.
/// </summary>
public static class AppsFlyer
{
    public static void setAppsFlyerKey(string key)
    {
        Debug.Log("AppsFlyer: dev key set");
    }

    public static void setAppID(string appleAppId)
    {
        Debug.Log("AppsFlyer: app id " + appleAppId);
    }

    public static void init(string devKey, string callbackObject)
    {
        Debug.Log("AppsFlyer: init, callbacks to " + callbackObject);
    }

    public static void trackRichEvent(string eventName, Dictionary<string, string> eventValues)
    {
        StringBuilder line = new StringBuilder("AppsFlyer event: ").Append(eventName);
        if (eventValues != null)
        {
            foreach (KeyValuePair<string, string> pair in eventValues)
            {
                line.Append(' ').Append(pair.Key).Append('=').Append(pair.Value);
            }
        }
        Debug.Log(line.ToString());
    }

    public static void updateServerUninstallToken(string token)
    {
        Debug.Log("AppsFlyer: uninstall token " + token);
    }
}
