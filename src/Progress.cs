using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using UnityEngine;

/// <summary>
/// The player's saved progress. Every part is read through the static members; the whole object
/// is written to PlayerPrefs by ProgressBase.Save and starts from the shop's starting items.
/// </summary>
public class Progress : ProgressBase<Progress>
{
    [XmlElement("game")] public Game gameData;
    [XmlElement("statistics")] public Statistics statisticsData;
    [XmlElement("achievements")] public AchievementsProgress achievementsData;
    [XmlElement("player")] public PlayerUpgrades playerData;
    [XmlElement("cars")] public CarUpgrades[] carsData;
    [XmlElement("tutorial")] public Tutorial tutorialData;
    [XmlElement("settings")] public Settings settingsData;
    [XmlElement("premium")] public Premium premiumData;
    [XmlElement("gameEnergy")] public Energy energyData;

    public static Game game { get { return GetInstance().gameData; } }
    public static Statistics statistics { get { return GetInstance().statisticsData; } }
    public static AchievementsProgress achievements { get { return GetInstance().achievementsData; } }
    public static PlayerUpgrades Player { get { return GetInstance().playerData; } }
    public static CarUpgrades[] cars { get { return GetInstance().carsData; } }
    public static Tutorial tutorial { get { return GetInstance().tutorialData; } }
    public static Settings settings { get { return GetInstance().settingsData; } }
    public static Premium premium { get { return GetInstance().premiumData; } }
    public static Energy gameEnergy { get { return GetInstance().energyData; } }

    /// <summary>
    /// Upgrades of the active car; the car's place in the shop list is its index in cars.
    /// </summary>
    public static CarUpgrades Car
    {
        get { return GetCar(ShopManager.instance.cars.FindIndex(item => item.name == game.activeBobCar)); }
    }

    public static CarUpgrades GetCar(int index)
    {
        return cars[index];
    }

    /// <summary>
    /// Everything goes back to a new player's values: the shop's starting car, gun, suit and level
    /// are owned and active, and the fuel tank is full. The music and sound settings are kept as
    /// they are: the menu's settings model holds this same object, and the audio follows it.
    /// </summary>
    public override void Reset()
    {
        var shop = ShopManager.instance;

        gameData = new Game();
        gameData.activeBobCar = shop.startingCar;
        gameData.activeLevel = shop.startingLevel;
        foreach (var car in shop.cars)
            gameData.carsBought[car.name] = car.name == shop.startingCar;
        foreach (var level in shop.levels)
            gameData.gameLevels[level.name] = level.name == shop.startingLevel;
        gameData.fullDistancesOnLevels = new float[shop.levels.Count];

        playerData = new PlayerUpgrades();
        playerData.activeBobGun = shop.startingGun;
        playerData.activeBobSuit = shop.startingSuit;
        playerData.activeSuit = shop.suits.FindIndex(item => item.name == shop.startingSuit) + 1;
        foreach (var gun in shop.guns)
            playerData.boughtGuns[gun.name] = gun.name == shop.startingGun;
        foreach (var suit in shop.suits)
            playerData.boughtSuits[suit.name] = suit.name == shop.startingSuit;

        carsData = new CarUpgrades[shop.cars.Count];
        for (int i = 0; i < carsData.Length; i++)
            carsData[i] = new CarUpgrades();

        statisticsData = new Statistics();
        achievementsData = new AchievementsProgress();
        tutorialData = new Tutorial();
        settingsData = settingsData ?? new Settings();
        premiumData = new Premium();
        energyData = new Energy();
        energyData.energy = PriceConfig.instance.energy.maxValue;
    }

    /// <summary>
    /// A list of key/value entries that reads like a dictionary; a missing key reads as the
    /// default value and is added when written.
    /// </summary>
    public class Dict<T>
    {
        public List<Entry<T>> list = new List<Entry<T>>();

        public T this[string key]
        {
            get
            {
                var entry = list.Find(item => item.key == key);
                return entry == null ? default(T) : entry.value;
            }
            set
            {
                var entry = list.Find(item => item.key == key);
                if (entry == null)
                    list.Add(new Entry<T> { key = key, value = value });
                else
                    entry.value = value;
            }
        }
    }

    public class Entry<T>
    {
        public string key;
        public T value;
    }

    public class Game
    {
        public int currency;
        public int candy;
        public int silverKeys;
        public int goldenKeys;

        public int boostMagnet;
        public int boostRevive;
        public int boostTurbo;
        public int boostTripleRockets;

        public string activeBobCar = string.Empty;
        public string activeLevel = string.Empty;
        public Dict<bool> carsBought = new Dict<bool>();
        public Dict<bool> gameLevels = new Dict<bool>();
        public float[] fullDistancesOnLevels = new float[0];
        public int bossLevel;
        public int totalDistance;
        public bool tripIsEnded;

        public int FlyingEnemyesKilled;
        public int RuningEnemyesKilled;
        public int StaticEnemyesKilled;

        public bool isComicsShowed;
        public bool isOpenBox;
        public bool atLeastOnePurchase;

        public bool testDrivebike;
        public bool testDriveFury;
        public bool testDriveVelociraptor;

        public string lastGameManPlayedDate = string.Empty;
        public string lastHiddenPlayedDate = string.Empty;
        public string lastVideoWatchedTime = string.Empty;
        public bool minigamesTimeReseted;
    }

    public class Statistics
    {
        public int days;
        public int daysOnBoss;
        public int deathsCount;
        public int bossesKilled;
        public int maxBossKilled;
        public int killsInHouse;
        public int obstaclesDestroyed;
        public int countOfMarketVisits;
        public int highscoreLeaderboard;

        public int distanceRun;
        public int distanceMaxReached;
        public int distanceMaxReachedPrevious;
        public float maxDistancePercentOnLevel;
        public float maxDistancePercentOnLevelShownOnMap;

        // Game Center tiers already unlocked, one flag per tier.
        public bool[] destroyerOpen = new bool[3];
        public bool[] juggernautOpen = new bool[5];
        public bool[] gunnerOpen = new bool[3];
        public bool[] exterminatorOpen = new bool[3];
        public bool[] magnatOpen = new bool[3];
        public bool[] mechanicOpen = new bool[3];
        public bool[] driverOpen = new bool[3];
        public bool[] dudeOpen = new bool[3];
        public bool explorerOpen;
        public bool quartermasterOpen;
        public bool timekillerOpen;
        public bool impregnableOpen;
    }

    /// <summary>
    /// One achievement's running count.
    /// </summary>
    public class Counter
    {
        public float counter;
        // Set once the achievement's reward has been taken.
        public bool isClaimed;

        public void IncreaseCounter(float value)
        {
            counter += value;
        }

        public void SetCounter(float value)
        {
            counter = value;
        }
    }

    /// <summary>
    /// The achievements, one counter each; PriceConfig lists one entry per field of this class.
    /// </summary>
    public class Achievements
    {
        public Counter Archer = new Counter();
        public Counter Confectioner = new Counter();
        public Counter Crusher = new Counter();
        public Counter Decuman = new Counter();
        public Counter Explorer = new Counter();
        public Counter Exterminator = new Counter();
        public Counter Juggernaut = new Counter();
        public Counter Magnat = new Counter();
        public Counter MasterOfTheSocks = new Counter();
        public Counter Mechanic = new Counter();
        public Counter Shooter = new Counter();
        public Counter Sniper = new Counter();
        public Counter Strongman = new Counter();
        public Counter Unstoppable = new Counter();
        public Counter Valiant = new Counter();
    }

    /// <summary>
    /// The achievement counters plus the three active slots of the new achievements and the
    /// times of the map's video rewards.
    /// </summary>
    public class AchievementsProgress : Achievements
    {
        public string CurrentAchName1 = string.Empty;
        public string CurrentAchName2 = string.Empty;
        public string CurrentAchName3 = string.Empty;
        public float CounterAch1;
        public float CounterAch2;
        public float CounterAch3;
        public int LastDeathBossNum;

        public DateTime LastWatchVideoFuel_Map;
        public int LastWatchVideoFuel_Map_Counter;
        public DateTime LastWatchVideoCoins_Map;
        public int LastWatchVideoCoins_Map_Counter;
        public DateTime LastWatchVideoKey_Map;
    }

    public class PlayerUpgrades
    {
        public string activeBobGun = string.Empty;
        public string activeBobSuit = string.Empty;
        // activeGun is the position in the office gun list, -1 for the starting gun; activeSuit counts from 1 in shop order, 0 for no suit.
        public int activeGun = -1;
        public int activeSuit;
        public Dict<bool> boughtGuns = new Dict<bool>();
        public Dict<bool> boughtSuits = new Dict<bool>();
        public Dict<string> suitsTimes = new Dict<string>();
    }

    /// <summary>
    /// Bought level of each upgrade of one car; 0 is not bought.
    /// </summary>
    public class CarUpgrades
    {
        public int armorActLev;
        public int launcherActLev;
        public int rechargerActLev;
        public int ramActLev;
        public int wheelsActLev;
    }

    public class Tutorial
    {
        public bool isMap;
        public bool isGarage;
        public bool isGarageShown;
        public bool isOffice;
        public bool isPlayroom;
        public bool isFortuneShown;
        public bool isRaceShown;
        public bool isJump;
        public bool isShoot;
        public bool isBoosters;
        public bool isRevive;
        public bool isReviveShown;
        public bool isGameMan;
    }

    public class Settings
    {
        public bool isMusic = true;
        public bool isSound = true;
        public int FOR_VIDEO;

        [XmlIgnore]
        public List<FB_Score> AllFriendsinFB = new List<FB_Score>();
    }

    /// <summary>
    /// Premium purchases: Buggy, Bike, DarkFury, Velociraptor.
    /// </summary>
    public class Premium
    {
        public bool[] boughtItems = new bool[4];
    }

    /// <summary>
    /// Fuel in the tank; GameEnergy spends and restores it.
    /// </summary>
    public class Energy
    {
        public int energy;
        public bool isInfinite;
        public DateTime restoreStartTime;
        public DateTime advertTime;
    }
}
