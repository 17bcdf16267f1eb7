/*
 * Tracks cooldowns for two minigames by storing last-played timestamps as strings in Progress.game
 * and comparing them with the current clock. Instance lazily creates a host GameObject if none
 * exists. On the first access for a save whose minigamesTimeReseted flag is false, it stamps both
 * timestamps with now, so both cooldowns start running from that moment. The CanPlay methods gate
 * play and the TimeLeft methods feed countdown displays, and all of them parse with the same
 * yyyy.dd.MM format used for writing.
 */
using System;
using UnityEngine;

public class MiniGamesTimerManager : MonoBehaviour {
    
    /// <summary>
    /// Used minigame's instance
    /// </summary>
    private static MiniGamesTimerManager _instance;

    [SerializeField] public double timeNeededForGameMan;
    [SerializeField] public double timeNeededForHidden;
    private static string dateFormat = "yyyy.dd.MM HH:mm:ss";

    /// <summary>
    /// Creates or gets minigame instance
    /// </summary>
    public static MiniGamesTimerManager Instance
    {
        get
        {
            // AddComponent runs OnEnable, which also assigns _instance. A component created this
            // way keeps its serialized cooldown fields at 0, so the CanPlay methods return true
            // right away.
            if (_instance == null)
            {
                //new miniGAme manager
                var newObject = new GameObject("_miniGamesTimerManager");
                _instance = newObject.AddComponent<MiniGamesTimerManager>();
            }
            if(Progress.game.minigamesTimeReseted == false)
            {
                Progress.game.minigamesTimeReseted = true;
                Progress.game.lastGameManPlayedDate = System.DateTime.Now.ToString(dateFormat, System.Globalization.CultureInfo.InvariantCulture);
                Progress.game.lastHiddenPlayedDate = System.DateTime.Now.ToString(dateFormat, System.Globalization.CultureInfo.InvariantCulture);
            }
            return _instance;
        }
    }
    /// <summary>
    /// Returns time elapsed from last mg in seconds
    /// </summary>
    public double TimeElapsedFromLastGame(string prevTime)
    {
        // ParseExact throws FormatException for an empty string or one not in dateFormat; the
        // CanPlay methods check for empty before calling this.
        DateTime oldTime = DateTime.ParseExact(prevTime, dateFormat, System.Globalization.CultureInfo.InvariantCulture);
        return (DateTime.Now - oldTime).TotalSeconds;
    }
    public double TimeLeftForGameMan()
    {
        // The result goes negative once the cooldown has passed; for example, 300 needed and 420
        // elapsed gives -120.
        return timeNeededForGameMan - TimeElapsedFromLastGame(Progress.game.lastGameManPlayedDate);
    }
    public double TimeLeftForHidden()
    {
        return timeNeededForHidden - TimeElapsedFromLastGame(Progress.game.lastHiddenPlayedDate);
    }
    public bool CanPlayGameMan()
    {
        string prevTime = Progress.game.lastGameManPlayedDate;
        return (string.IsNullOrEmpty(prevTime) || TimeElapsedFromLastGame(prevTime) >= timeNeededForGameMan);
    }
    public bool CanPlayHidden()
    {
        string prevTime = Progress.game.lastHiddenPlayedDate;
        return (string.IsNullOrEmpty(prevTime) || TimeElapsedFromLastGame(prevTime) >= timeNeededForHidden);
    }

    private void OnEnable()
    {
        _instance = this;
    }
    private void OnDisable()
    {
       
    }
}
