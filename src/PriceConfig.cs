/*
 * Holds the game's tunable prices, pack sizes, fuel rules, Facebook reward and achievement rewards
 * in one ScriptableObject, reached through a lazily built static instance. The first read of
 * instance loads the asset from Resources, or falls back to a fresh object when none is found. It
 * then reconciles the achievement list with the fields declared on Progress.Achievements, so the
 * list mirrors those fields by name. The nested serializable classes only group inspector fields
 * and carry no logic.
 */
using UnityEngine;
using System.Collections.Generic;

public class PriceConfig : ScriptableObject
{
	const string ISNSettingsAssetName = "PriceConfigSettings";
	
	const string ISNSettingsPath = "Resources";
	
	const string ISNSettingsAssetExtension = ".asset";
	
	/// <summary>
	/// Cached after the first access, so every later read of instance returns this same object
	/// without loading it again.
	/// </summary>
	static PriceConfig _instance;
	
	public static PriceConfig instance
	{
		get
		{
			if (_instance == null) 
			{
				// Resources.Load looks the asset up by this name under a Resources folder; the
				// cast gives null if it is missing or of another type.
				_instance = Resources.Load(ISNSettingsAssetName) as PriceConfig;

				if (_instance == null)
					_instance = PriceConfig.CreateInstance<PriceConfig>();
				
			    // Runs only when the cache is being filled, so the reconcile happens once per
			    // cached object.
			    _instance.SetupAchievements();
			}
			return _instance;
		}
	}

    public Currency currency;
    public Energy energy;
    public CarPrices carPrices;
    public Facebook facebook;
    public Achievements achievements;

    /// <summary>
    /// Matches achievementsList against the public and non-public instance fields of
    /// Progress.Achievements by name. A field with no entry gets a new entry with value 0, and an
    /// entry whose name matches no field is dropped. Matching entries keep their fullName,
    /// description, value and reward.
    /// </summary>
    private void SetupAchievements()
    {
    	var achievementFields = new Progress.Achievements();
        var bindingFlags = System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic;
    	var achievementsList = achievementFields.GetType().GetFields(bindingFlags);
    	
        foreach(var achievement in achievementsList)
            if (this.achievements.achievementsList.Find(item => achievement.Name == item.name) == null)
                this.achievements.achievementsList.Add(new Achievements.AchievementValue {
                    name = achievement.Name,
                    value = 0,
                });

        // Stepping i back after RemoveAt stops the entry that slides into slot i from being
        // skipped: with [a, b, c] and b removed at i = 1, c moves to 1, i becomes 0, and the
        // increment checks c next.
        for (var i = 0; i < this.achievements.achievementsList.Count; i++)
        {
            var item = this.achievements.achievementsList[i];
            
            var onList = false;
            foreach(var achievement in achievementsList)
                if (achievement.Name == item.name)
                    onList = true;

            if (!onList)
            {
                this.achievements.achievementsList.RemoveAt(i);
                i--;
            }
        }
    }

    [System.Serializable]
    public class Currency
    {
        [Header("Coin Packs")]
        public int coinsPack1;
        public int coinsPack2;
        public int coinsPack3;
        public int coinsPack4;
        public int coinsPack5;

        [Header("Default Prices")]
        public string coinsPack1DefaultPrice;
        public string coinsPack2DefaultPrice;
        public string coinsPack3DefaultPrice;
        public string coinsPack4DefaultPrice;
        public string coinsPack5DefaultPrice;

        [Header("Benefit Percents")]
        public string coinsPack2Benefit;
        public string coinsPack3Benefit;
        public string coinsPack4Benefit;
        public string coinsPack5Benefit;
    }

	
	[System.Serializable]
	public class Energy
    {
        [Header("Fuel Packs")]
		public int fuelPack1;
		public int fuelPack2;
		public int fuelPack3;
		public int fuelPack4;
		[Range(float.PositiveInfinity, float.PositiveInfinity)] public float fuelPack5Unlimit;

		[Header("Prices")]
		public int fuelPack1Price;
		public int fuelPack2Price;
		public int fuelPack3Price;
		public int fuelPack4Price;
        public string fuelPack5DefaultPrice;

		[Header("Benefit Percents")]
		public string fuelPack2Benefit;
		public string fuelPack3Benefit;
		public string fuelPack4Benefit;
       
        [Header("Game")]
        public int eachStart;
        public int eachStartEndless;
        public int restoreTime;
        public int maxValue;
        public int fb;
        public int CoinsSent;
    }

    [System.Serializable]
    public class CarPrices
    {
        [Header("Garage car prices")]
        public string blasterDefaultPrice;
        public string buggyDefaultPrice;
        public string jetcarDefaultPrice;
        public string bikeDefaultPrice;
        public string velociraptorFuelDefaultPrice;
        public string bikeFuryFuelDefaultPrice;
        public string coinsBigLotDefaultPrice;
    }

    [System.Serializable]
    public class Facebook
    {
        public int FirstLoginReward;
        [Header("Prefix before reward amount")] public string amountPrefix = string.Empty;
    }

    [System.Serializable]
    public class Achievements
    {
        [System.Serializable]
        public class AchievementValue
        {
            /// <summary>
            /// Filled from the field name by SetupAchievements; a name that matches no field gets
            /// its entry removed on the next reconcile.
            /// </summary>
            [HideInInspector] public string name;
            public string fullName;
            public string description;
            public float value;
            
            public int reward;
        }

        public List<AchievementValue> achievementsList = new List<AchievementValue>();
    }


}
