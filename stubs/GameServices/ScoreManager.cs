// Stand-in for the native leaderboard service ScoreManager: no platform; initialisation is recorded.
public static class ScoreManager
{
    public static bool Initialized;

    public static void Init() { Initialized = true; }
}
