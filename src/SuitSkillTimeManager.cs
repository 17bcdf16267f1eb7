/*
 * Tracks per-suit skill cooldowns. Cooldown lengths come from the PlayerSettings XML resource,
 * which is loaded into _playerData on each enable. Last-use timestamps are kept as strings in
 * Progress.Player.suitsTimes, keyed by suit name. Number keys 1 to 7 stamp the current time for
 * the suit at the same position in ShopManager.instance.suits. The query methods look up each suit
 * by name in _playerData to find its cooldown and compare that with the elapsed time.
 */
using System;
using System.Globalization;
using UnityEngine;

public class SuitSkillTimeManager : MonoBehaviour
{
    private Action           OnTimerReady;
    private PlayerData       _playerData;
    private string           dateFormat = "yyyy.dd.MM HH:mm:ss";
    public class SuitData{
        public string suitName;
        public double suitSkillCooldown;
    }

    public class PlayerData{
        public SuitData[] suits;
    }

    KeyCode[] keys = { KeyCode.Alpha1, KeyCode.Alpha2, KeyCode.Alpha3, KeyCode.Alpha4, KeyCode.Alpha5, KeyCode.Alpha6, KeyCode.Alpha7};

    private void OnEnable() 
    {
        _playerData = GetPlayerData();
        // The callback fires only if SetCallback was called before this enable.
        if(OnTimerReady != null)
            OnTimerReady();
    }

    private void Update() {
        for (int i = 0; i < keys.Length; i++)
        {
            if (Input.GetKeyDown(keys[i])) {
                SaveTimeForSuitSkill(ShopManager.instance.suits[i].name);
            }
        }
    }

    public PlayerData GetPlayerData()
    {
        TextAsset playerConfig = Resources.Load("PlayerSettings") as TextAsset;
        PlayerData loadedList = XML.Deserialize<PlayerData>(playerConfig.text);
        return loadedList;
    }

    public void SetCallback(Action onTimerActivatedAct)
    {
        OnTimerReady = onTimerActivatedAct;
    }

    /// <summary>
    /// Returns time elapsed from last suit skill usage in seconds
    /// </summary>
	public double TimeElapsedFromLastSuitSkillUse(string prevTime) 
	{
        // An empty timestamp counts as 0 s elapsed, so TimeLeftForSuitSkill reports the full
        // cooldown and the percent is 0, while CanUseSuitSkill still treats empty as usable.
        if (string.IsNullOrEmpty(prevTime))
            return 0;

        DateTime oldTime = DateTime.ParseExact(prevTime, dateFormat, System.Globalization.CultureInfo.InvariantCulture);
        return (DateTime.Now - oldTime).TotalSeconds;
	}

    /// <summary>
    /// Returns time to cooldown in seconds
    /// </summary>
    public double TimeLeftForSuitSkill(string type)
    {
        int i = GetSuitIndexByType(type);
        double totalCD = _playerData.suits[i].suitSkillCooldown;
        double passed = TimeElapsedFromLastSuitSkillUse(Progress.Player.suitsTimes[type]);
        return totalCD - passed;
    }

    /// <summary>
    /// Returns passed part of the cooldown as a fraction
    /// </summary>
    public double GetPercentOfSuitSkillCooldown(string type)
    {
        int i = GetSuitIndexByType(type);
        double totalCD = _playerData.suits[i].suitSkillCooldown;
        double passed = TimeLeftForSuitSkill(type);
        // Example: a 60 s cooldown with 15 s elapsed leaves 45 s, giving 1 - 45/60 = 0.25; once
        // the cooldown has passed, the result goes above 1.
        return 1 - passed / totalCD;
    }

    public bool CanUseSuitSkill(string type)
    {
        string prevTime = Progress.Player.suitsTimes[type];
        int suitIndex = GetSuitIndexByType(type);
        double cooldown = _playerData.suits[suitIndex].suitSkillCooldown;
        return (String.IsNullOrEmpty(prevTime) || TimeElapsedFromLastSuitSkillUse(prevTime) >= cooldown);
    }

    public void SaveTimeForSuitSkill(string activeSuit) 
    {
        Progress.Player.suitsTimes[activeSuit] = DateTime.Now.ToString(dateFormat, CultureInfo.InvariantCulture);
    }

	public int GetSuitIndexByType(string type)
	{
		for (int i = 0; i < _playerData.suits.Length; i++)
        {
            if (_playerData.suits[i].suitName == type)
                return i;
        }
        // Returns -1 when no suit in the settings has this name.
        return -1;
	}
}
