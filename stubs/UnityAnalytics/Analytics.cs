// Stand-in for Unity Analytics (UnityEngine.Analytics): events are printed to the console and nothing is sent.
using System.Collections.Generic;
using System.Text;

namespace UnityEngine.Analytics
{
    public static class AnalyticsSessionInfo
    {
        private static string id;

        // A random id made once per run (the install id of the stand-in).
        public static string userId
        {
            get
            {
                if (id == null) id = System.Guid.NewGuid().ToString("N");
                return id;
            }
        }
    }

    public static class Analytics
    {
        public static void SetUserId(string userId)
        {
            // Only logs the id here, while Unity Analytics keeps it and sends it along with later
            // events.
            Debug.Log("Analytics: user id " + userId);
        }
    }

    public static class AnalyticsEvent
    {
        // Test reader: the name of the last event printed.
        public static string LastEventName { get; private set; }

        /// <summary>
        /// Returns nothing here, unlike Unity's AnalyticsEvent methods, which return an
        /// AnalyticsResult.
        /// </summary>
        public static void Custom(string customEventName, IDictionary<string, object> eventData = null)
        {
            Print(customEventName, eventData);
        }

        public static void TutorialStart(string tutorialId = null, IDictionary<string, object> eventData = null)
        {
            Print("tutorial_start " + tutorialId, eventData);
        }

        public static void TutorialComplete(string tutorialId = null, IDictionary<string, object> eventData = null)
        {
            Print("tutorial_complete " + tutorialId, eventData);
        }

        public static void AdOffer(bool rewarded, string network = null, string placementId = null, IDictionary<string, object> eventData = null)
        {
            Print(AdEvent("ad_offer", rewarded, network, placementId), eventData);
        }

        public static void AdStart(bool rewarded, string network = null, string placementId = null, IDictionary<string, object> eventData = null)
        {
            Print(AdEvent("ad_start", rewarded, network, placementId), eventData);
        }

        public static void AdComplete(bool rewarded, string network = null, string placementId = null, IDictionary<string, object> eventData = null)
        {
            Print(AdEvent("ad_complete", rewarded, network, placementId), eventData);
        }

        private static string AdEvent(string name, bool rewarded, string network, string placementId)
        {
            return name + " rewarded=" + rewarded + " network=" + network + " placement=" + placementId;
        }

        private static void Print(string name, IDictionary<string, object> eventData)
        {
            LastEventName = name;
            StringBuilder line = new StringBuilder("Analytics event: ").Append(name);
            if (eventData != null)
            {
                foreach (KeyValuePair<string, object> pair in eventData)
                {
                    line.Append(' ').Append(pair.Key).Append('=').Append(pair.Value);
                }
            }
            Debug.Log(line.ToString());
        }
    }
}
