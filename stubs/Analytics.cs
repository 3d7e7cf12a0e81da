// Stand-in for Unity Analytics (UnityEngine.Analytics): an event is logged, not sent.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Analytics
{
    public enum AnalyticsResult { Ok }

    public static class AnalyticsEvent
    {
        public static AnalyticsResult Custom(string customEventName, IDictionary<string, object> eventData = null)
        {
            Debug.Log("[analytics] " + customEventName + " " + string.Join(", ", (eventData ?? new Dictionary<string, object>()).Select(kv => kv.Key + "=" + kv.Value)));
            // Always Ok; Unity's call can also return failure results.
            return AnalyticsResult.Ok;
        }
    }
}
