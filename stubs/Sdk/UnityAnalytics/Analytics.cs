// Stand-in for UnityEngine.Analytics.Analytics (Unity Analytics): logs the user id and the custom events the game sends.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Analytics
{
    public enum AnalyticsResult
    {
        Ok,
        NotInitialized,
        AnalyticsDisabled,
        TooManyItems,
        SizeLimitReached,
        TooManyRequests,
        InvalidData,
        UnsupportedPlatform
    }

    public static class Analytics
    {
        public static AnalyticsResult SetUserId(string userId)
        {
            Debug.Log("Analytics.SetUserId: " + userId);
            return AnalyticsResult.Ok;
        }

        public static AnalyticsResult CustomEvent(string customEventName, IDictionary<string, object> eventData)
        {
            string data = eventData == null ? string.Empty : string.Join(", ", eventData.Select(kv => kv.Key + ": " + kv.Value));
            Debug.Log("Analytics.CustomEvent: " + customEventName + " {" + data + "}");
            return AnalyticsResult.Ok;
        }
    }
}
