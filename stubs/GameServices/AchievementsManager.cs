// Stand-in for the native achievements service AchievementsManager: no platform; connection and registered ids are recorded.
using System.Collections.Generic;

public class AchievementsManager
{
    public static readonly AchievementsManager Instance = new AchievementsManager();

    public bool Connected;
    public readonly List<string> Registered = new List<string>();

    public void Connect() { Connected = true; }
    public void RegisterAchievement(string id) { Registered.Add(id); }
}
