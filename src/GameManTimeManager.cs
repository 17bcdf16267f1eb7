/*
 * Decides whether the mini-game may be played again. It compares the saved time of the last game
 * with the current local time against a cooldown of timeNeeded minutes. The component exposes
 * itself through a static Instance that survives scene loads.
 */
using System;
using System.Globalization;
using UnityEngine;

public class GameManTimeManager : MonoBehaviour
{
    public static GameManTimeManager Instance;
    /// <summary>
    /// Day comes before month, so saved strings must use this same order.
    /// </summary>
    private string dateFormat = "yyyy.dd.MM HH:mm:ss";
    public int timeNeeded;

    public double TimeElapsedFromLastGame()
    {
        var date = Progress.game.lastGameManPlayedDate;

        var passedDateTime =
            DateTime.ParseExact(date, dateFormat, CultureInfo.InvariantCulture);

        var time = (DateTime.Now - passedDateTime).TotalSeconds;
        return time;
    }

    public bool CanPlay()
    {
        // Short-circuits on a missing date, so ParseExact never sees an empty string. For example,
        // timeNeeded 30 requires 1800 seconds.
        return String.IsNullOrEmpty(Progress.game.lastGameManPlayedDate) ||
               TimeElapsedFromLastGame() >= timeNeeded * 60;
    }

    void OnEnable()
    {
        Instance = this;
        DontDestroyOnLoad(gameObject);
    }
}
