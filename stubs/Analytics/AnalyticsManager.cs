// Stand-in for Lorvizo.Analytics.AnalyticsManager: events are recorded in memory, nothing is sent.
using System.Collections.Generic;

namespace Lorvizo.Analytics
{
    public static class AnalyticsManager
    {
        // Each event as "category/action/label/value".
        public static readonly List<string> Events = new List<string>();

        public static void Log_Event(string category, string action, string label, int value = 0)
        {
            Events.Add(category + "/" + action + "/" + label + "/" + value);
        }
    }
}
