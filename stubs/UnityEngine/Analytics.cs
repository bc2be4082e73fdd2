// Stand-in for Unity Analytics and the heatmap package: CustomEvent prints the event, HeatmapEvent.Send does nothing.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Analytics;

namespace UnityEngine.Analytics
{
    public enum AnalyticsResult { Ok, NotInitialized, AnalyticsDisabled, TooManyItems, SizeLimitReached, TooManyRequests, InvalidData, UnsupportedPlatform }

    public static class Analytics
    {
        public static AnalyticsResult CustomEvent(string customEventName) { return CustomEvent(customEventName, null); }

        public static AnalyticsResult CustomEvent(string customEventName, IDictionary<string, object> eventData)
        {
            var data = eventData == null ? "" : " {" + string.Join(", ", eventData.Select(p => p.Key + "=" + p.Value).ToArray()) + "}";
            Debug.Log("Analytics: " + customEventName + data);
            // Always returns Ok, whereas Unity's Analytics.CustomEvent can also report results
            // such as NotInitialized or AnalyticsDisabled.
            return AnalyticsResult.Ok;
        }
    }
}

namespace UnityAnalyticsHeatmap
{
    public static class HeatmapEvent
    {
        public static AnalyticsResult Send(string eventName, Vector3 v, float time) { return AnalyticsResult.Ok; }
    }
}
