// Stand-in for the Game Center / cloud-save wrapper GameCenterWrapper: nothing is sent or shown; submissions and calls are recorded.
using System.Collections.Generic;

public static class GameCenterWrapper
{
    public static readonly List<int> SubmittedScores = new List<int>();
    // Every other call by name, with its argument if any (e.g. "CheckDestroyer 12", "SaveGameSave").
    public static readonly List<string> Calls = new List<string>();

    public static void Init() { Calls.Add("Init"); }
    public static void LeaderboardHighscoreSubmit(int score) { SubmittedScores.Add(score); }
    public static void CheckDestroyer(int destroyed) { Calls.Add("CheckDestroyer " + destroyed); }
    public static void LeaderboardUIShow() { Calls.Add("LeaderboardUIShow"); }
    public static void LeaderboardHighscoresShow() { Calls.Add("LeaderboardHighscoresShow"); }
    public static void AchievementsShow() { Calls.Add("AchievementsShow"); }
    public static void AchievementsReset() { Calls.Add("AchievementsReset"); }
    public static void SaveGameSave() { Calls.Add("SaveGameSave"); }
    public static void LoadGameSaves() { Calls.Add("LoadGameSaves"); }
    public static void ShowCloudProgress() { Calls.Add("ShowCloudProgress"); }
}
