using System.Collections.Generic;
using Lorvizo.Social;
using UnityEngine;

/// <summary>
/// Scene and state manager. Its object is kept across scene loads, so other objects run
/// coroutines on it that must outlive their own scene.
/// </summary>
public class Game : MonoBehaviour
{
    public enum Scene
    {
        Comics,
        Map,
        Garage,
        Trip,
        TripEndless,
        Fortune
    }

    public enum gameState
    {
        Menu,
        Map,
        PreRace,
        Race,
        PausedRace,
        Finish,
        Trip,
        FinalComics,
        mailBox
    }

    private static Game _instance;

    /// <summary>
    /// The kept Game object; one is made when no scene has placed it.
    /// </summary>
    public static Game instance
    {
        get
        {
            if (_instance == null)
            {
                new GameObject("Game").AddComponent<Game>();
            }
            return _instance;
        }
    }

    public static gameState currentState { get; private set; }

    /// <summary>
    /// The last scene loaded through LoadLevel.
    /// </summary>
    public static Scene CurrentScene { get; private set; }

    private void Awake()
    {
        if (_instance != null && _instance != this)
        {
            Destroy(gameObject);
            return;
        }
        _instance = this;
        DontDestroyOnLoad(gameObject);
        ProgressBase<Progress>.GetInstance();
        // The race result panel and the map read the friends' scores from the settings.
        FBLeaderboard.OnScoresLoaded += KeepFriendsScores;
    }

    private void OnDestroy()
    {
        if (_instance == this)
            FBLeaderboard.OnScoresLoaded -= KeepFriendsScores;
    }

    private static void KeepFriendsScores(List<FBUser> users)
    {
        Progress.settings.AllFriendsinFB = users.ConvertAll(user => new FB_Score { UserId = user.userID, UserName = user.username, value = user.score });
    }

    private void OnApplicationPause(bool paused)
    {
        if (paused)
        {
            ProgressBase<Progress>.Save();
        }
    }

    private void OnApplicationQuit()
    {
        ProgressBase<Progress>.Save();
    }

    /// <summary>
    /// The back button goes to the windows that listen for it.
    /// </summary>
    private void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape) && QuitGame.OnQuitAction != null)
            QuitGame.OnQuitAction();
    }

    public static void OnStateChange(gameState state)
    {
        currentState = state;
    }

    /// <summary>
    /// Saves progress, then loads the scene named after the value.
    /// </summary>
    public static void LoadLevel(Scene scene)
    {
        CurrentScene = scene;
        ProgressBase<Progress>.Save();
        Application.LoadLevel(scene.ToString());
    }

    public static void InitGameCenter()
    {
        GameCenter.Instance.Init();
    }
}
