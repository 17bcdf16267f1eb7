using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Table of the daily challenges the map's achievements panel draws from. The game counts a
/// challenge by its place in Achievs (Achievs[12] is kills, 14 to 18 are the five bosses), so the
/// order of the asset must not change. Name and Description are also the language keys; "*" in a
/// description stands for ValueToWin.
/// </summary>
public class AchievementsNew_Config : ScriptableObject
{
    const string SettingsAssetName = "AchievementsNew_Config";

    static AchievementsNew_Config _instance;

    public static AchievementsNew_Config instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = Resources.Load(SettingsAssetName) as AchievementsNew_Config;
                if (_instance == null)
                {
                    _instance = CreateInstance<AchievementsNew_Config>();
                }
            }
            return _instance;
        }
    }

    public enum AchType
    {
        Active,
        Disable
    }

    /// <summary>
    /// Places in Achievs that code outside the panel names.
    /// </summary>
    public enum AchievType
    {
        _15coinshom = 5
    }

    public enum AchDifficulty
    {
        Easy,
        Medium,
        Hard
    }

    public enum AchRewardType
    {
        Disable,
        Coins,
        Keys,
        Fuel
    }

    [Serializable]
    public class Ach
    {
        public string Name;
        public string Description;
        public AchType Type;
        // The challenge is drawn only while the player's difficulty is in this list.
        public List<AchDifficulty> DifficultyList = new List<AchDifficulty>();
        public int ValueToWin;
        public AchRewardType RewardType;
        public int RewardValue;
    }

    public List<Ach> Achievs = new List<Ach>();

    /// <summary>
    /// Place of the challenge with this name; -1 when there is none (an empty slot).
    /// </summary>
    public int GetIndexByName(string name)
    {
        return Achievs.FindIndex(ach => ach.Name == name);
    }
}
