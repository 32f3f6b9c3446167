// Stand-in for Unity Analytics (UnityEngine.Analytics.Analytics): custom events are recorded, not sent.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Analytics
{
    public static class Analytics
    {
        // One line per event: its name, then key=value details.
        public static readonly List<string> Events = new List<string>();

        public static void CustomEvent(string customEventName)
        {
            Events.Add(customEventName);
        }

        public static void CustomEvent(string customEventName, IDictionary<string, object> eventData)
        {
            Events.Add(customEventName + " " + string.Join(", ", eventData.Select(p => p.Key + "=" + p.Value)));
        }
    }
}
