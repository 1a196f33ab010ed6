// Replacement for the outside library AnalyticsPack: plain stand-in that writes each event to the console.
using UnityEngine;

namespace AnalyticsPack
{
    /// <summary>The analytics service; its events go nowhere but the console.</summary>
    public class Analytics : MonoSingleton<Analytics>
    {
        public AnalyticsEvents events = new AnalyticsEvents();
    }

    public class AnalyticsEvents
    {
        public void SendEventByName(string eventName, string parameter = "", string value = "")
        {
            string details = string.IsNullOrEmpty(parameter) && string.IsNullOrEmpty(value) ? string.Empty : " (" + parameter + ", " + value + ")";
            Debug.Log("[analytics] event " + eventName + details);
        }
    }
}
