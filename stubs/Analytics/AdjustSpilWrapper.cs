// Stand-in for the Adjust/Spil attribution tracker AdjustSpilWrapper: events are recorded in memory, nothing is sent.
using System.Collections.Generic;

public static class AdjustSpilWrapper
{
    // "iap:<price>" or "level_complete_<n>".
    public static readonly List<string> Events = new List<string>();

    public static void TrackIAP(string price) { Events.Add("iap:" + price); }
    public static void TrackLevelComplete_1() { Events.Add("level_complete_1"); }
    public static void TrackLevelComplete_2() { Events.Add("level_complete_2"); }
    public static void TrackLevelComplete_3() { Events.Add("level_complete_3"); }
    public static void TrackLevelComplete_4() { Events.Add("level_complete_4"); }
}
