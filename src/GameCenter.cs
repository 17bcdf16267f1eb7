/*
 * Checks game counters against fixed achievement thresholds and records each unlock in the shared
 * Progress.statistics flags. It shows a popup through PopUpWindow.instance the first time each
 * tier is reached. One lazily created instance, reached through Instance, holds thirty achievement
 * pairs. Each pair's Value is a threshold read by the Check methods, and its Key is an identifier
 * passed to AchievementsManager by RegisterIOSAchievements. Init sets up ScoreManager and connects
 * AchievementsManager, and callers pass each counter to its matching Check method whenever it
 * changes.
 */
using System.Collections.Generic;
using UnityEngine;
using Lorvizo.DebugModule;
using SmartLocalization;
using System;

/// <summary>
/// Holds no unlock state of its own: every flag lives in Progress.statistics, so unlocks read and
/// written here are shared with any other code using those fields.
/// </summary>
public class GameCenter
{
	/// <summary>
	/// Backing field for Instance; stays null until the property is first read.
	/// </summary>
	private static GameCenter _instance;
	private const string LEADERBOARD_HIGHSCORES_ID = "YOUR_LEADERBOARD_HIGHSCORES_ID";
	private const string LEADERBOARD_DISTANCE_ID = "YOUR_LEADERBOARD_DISTANCE_ID";

	/// <summary>
	/// Each pair ties an achievement id (Key) to the counter value (Value) that unlocks it. The
	/// tiers of one family ascend, here 100, 1000 and 10000. The nested checks rely on that order,
	/// because a higher tier is only tested after a lower one has passed.
	/// </summary>
	private KeyValuePair<string, int> DESTROYER1 = new KeyValuePair<string, int>("YOUR_ACHIEVEMENT_DESTROYER1_ID", 100);
	private KeyValuePair<string, int> DESTROYER2 = new KeyValuePair<string, int>("YOUR_ACHIEVEMENT_DESTROYER2_ID", 1000);
	private KeyValuePair<string, int> DESTROYER3 = new KeyValuePair<string, int>("YOUR_ACHIEVEMENT_DESTROYER3_ID", 10000);
	/// <summary>
	/// Juggernaut tiers unlock at the consecutive counts 1 to 5, so each step of the counter up to
	/// 5 opens exactly one new tier.
	/// </summary>
	private KeyValuePair<string, int> JUGGERNAUT1 = new KeyValuePair<string, int>("YOUR_ACHIEVEMENT_JUGGERNAUT1_ID", 1);
	private KeyValuePair<string, int> JUGGERNAUT2 = new KeyValuePair<string, int>("YOUR_ACHIEVEMENT_JUGGERNAUT2_ID", 2);
	private KeyValuePair<string, int> JUGGERNAUT3 = new KeyValuePair<string, int>("YOUR_ACHIEVEMENT_JUGGERNAUT3_ID", 3);
	private KeyValuePair<string, int> JUGGERNAUT4 = new KeyValuePair<string, int>("YOUR_ACHIEVEMENT_JUGGERNAUT4_ID", 4);
	private KeyValuePair<string, int> JUGGERNAUT5 = new KeyValuePair<string, int>("YOUR_ACHIEVEMENT_JUGGERNAUT5_ID", 5);
	private KeyValuePair<string, int> GUNNER1 = new KeyValuePair<string, int>("YOUR_ACHIEVEMENT_GUNNER1_ID", 50);
	private KeyValuePair<string, int> GUNNER2 = new KeyValuePair<string, int>("YOUR_ACHIEVEMENT_GUNNER2_ID", 500);
	private KeyValuePair<string, int> GUNNER3 = new KeyValuePair<string, int>("YOUR_ACHIEVEMENT_GUNNER3_ID", 5000);
	private KeyValuePair<string, int> EXTERMINATOR1 = new KeyValuePair<string, int>("YOUR_ACHIEVEMENT_EXTERMINATOR1_ID", 5);
	private KeyValuePair<string, int> EXTERMINATOR2 = new KeyValuePair<string, int>("YOUR_ACHIEVEMENT_EXTERMINATOR2_ID", 50);
	private KeyValuePair<string, int> EXTERMINATOR3 = new KeyValuePair<string, int>("YOUR_ACHIEVEMENT_EXTERMINATOR3_ID", 500);
	private KeyValuePair<string, int> MAGNAT1 = new KeyValuePair<string, int>("YOUR_ACHIEVEMENT_MAGNAT1_ID", 1000);
	private KeyValuePair<string, int> MAGNAT2 = new KeyValuePair<string, int>("YOUR_ACHIEVEMENT_MAGNAT2_ID", 10000);
	private KeyValuePair<string, int> MAGNAT3 = new KeyValuePair<string, int>("YOUR_ACHIEVEMENT_MAGNAT3_ID", 100000);
	/// <summary>
	/// Single-tier achievements, here and for QUARTERMASTER, TIMEKILLER and IMPREGNABLE, map to one
	/// bool flag in Progress.statistics rather than to an array slot.
	/// </summary>
	private KeyValuePair<string, int> EXPLORER = new KeyValuePair<string, int>("YOUR_ACHIEVEMENT_EXPLORER_ID", 100);
	private KeyValuePair<string, int> QUARTERMASTER = new KeyValuePair<string, int>("YOUR_ACHIEVEMENT_QUARTERMASTER_ID", 20);
	private KeyValuePair<string, int> MECHANIC1 = new KeyValuePair<string, int>("YOUR_ACHIEVEMENT_MECHANIC1_ID", 5);
	private KeyValuePair<string, int> MECHANIC2 = new KeyValuePair<string, int>("YOUR_ACHIEVEMENT_MECHANIC2_ID", 15);
	private KeyValuePair<string, int> MECHANIC3 = new KeyValuePair<string, int>("YOUR_ACHIEVEMENT_MECHANIC3_ID", 25);
	/// <summary>
	/// CheckDriver compares these values with the counter divided by 1000, so the three tiers open
	/// at raw values 10000, 100000 and 1000000.
	/// </summary>
	private KeyValuePair<string, int> DRIVER1 = new KeyValuePair<string, int>("YOUR_ACHIEVEMENT_DRIVER1_ID", 10);
	private KeyValuePair<string, int> DRIVER2 = new KeyValuePair<string, int>("YOUR_ACHIEVEMENT_DRIVER2_ID", 100);
	private KeyValuePair<string, int> DRIVER3 = new KeyValuePair<string, int>("YOUR_ACHIEVEMENT_DRIVER3_ID", 1000);
	private KeyValuePair<string, int> TIMEKILLER = new KeyValuePair<string, int>("YOUR_ACHIEVEMENT_TIMEKILLER_ID", 3);
	private KeyValuePair<string, int> IMPREGNABLE = new KeyValuePair<string, int>("YOUR_ACHIEVEMENT_IMPREGNABLE_ID", 15);
	private KeyValuePair<string, int> DUDE1 = new KeyValuePair<string, int>("YOUR_ACHIEVEMENT_DUDE1_ID", 5);
	private KeyValuePair<string, int> DUDE2 = new KeyValuePair<string, int>("YOUR_ACHIEVEMENT_DUDE2_ID", 15);
	private KeyValuePair<string, int> DUDE3 = new KeyValuePair<string, int>("YOUR_ACHIEVEMENT_DUDE3_ID", 25);


	public static GameCenter Instance
	{
		get
		{
			// Creates the instance on the first read and returns that same object on every later
			// read.
			return _instance ?? (_instance = new GameCenter());
		}
	}

	/// <summary>
	/// Initialises ScoreManager, then connects AchievementsManager. None of the Check methods read
	/// either of these, since they use only Progress.statistics and PopUpWindow.
	/// </summary>
	public void Init()
	{
		ScoreManager.Init();
		AchievementsManager.Instance.Connect();
	}

	public void ShowAchievements()
	{
	}

	/// <summary>
	/// Tiers are nested, so a higher tier is tested only after the lower one passed. Each tier sets
	/// its flag and shows a popup only when the flag was still false, so repeating a call with the
	/// same or a smaller value shows nothing. Example: 1500 opens tiers 1 and 2 with two popups and
	/// stops below 10000. A later call with 12000 skips both open tiers and shows only DESTROYER3.
	/// Any value under 100, including zero or a negative, does nothing.
	/// </summary>
	public void CheckDestroyer(int value)
	{
		if (value >= DESTROYER1.Value)
		{
			// Index 0 to 2 maps to tier 1 to 3; destroyerOpen must hold at least three entries, or
			// reaching a tier past its end throws IndexOutOfRangeException.
			if (!Progress.statistics.destroyerOpen[0])
			{
				Progress.statistics.destroyerOpen[0] = true;
				// Every popup in this class passes the same 1.5f argument. One call can raise
				// several popups, issued in ascending tier order.
				PopUpWindow.instance.Show("DESTROYER1 UNLOCKED!", 1.5f);
			}
			if (value >= DESTROYER2.Value)
			{
				if (!Progress.statistics.destroyerOpen[1])
				{
					Progress.statistics.destroyerOpen[1] = true;
					PopUpWindow.instance.Show("DESTROYER2 UNLOCKED!", 1.5f);
				}
				if (value >= DESTROYER3.Value)
				{
					if (!Progress.statistics.destroyerOpen[2])
					{
						Progress.statistics.destroyerOpen[2] = true;
						PopUpWindow.instance.Show("DESTROYER3 UNLOCKED!", 1.5f);
					}
				}
			}
		}
	}

	/// <summary>
	/// Same nested pattern five levels deep over juggernautOpen[0..4]. Example: value 3 opens tiers
	/// 1 to 3, and a jump from 0 straight to 5 in one call issues five popups in a row.
	/// </summary>
	public void CheckJuggernaut(int value)
	{
		if (value >= JUGGERNAUT1.Value)
		{
			if (!Progress.statistics.juggernautOpen[0])
			{
				Progress.statistics.juggernautOpen[0] = true;
				PopUpWindow.instance.Show("JUGGERNAUT1 UNLOCKED!", 1.5f);
			}
			if (value >= JUGGERNAUT2.Value)
			{
				if (!Progress.statistics.juggernautOpen[1])
				{
					Progress.statistics.juggernautOpen[1] = true;
					PopUpWindow.instance.Show("JUGGERNAUT2 UNLOCKED!", 1.5f);
				}
				if (value >= JUGGERNAUT3.Value)
				{
					if (!Progress.statistics.juggernautOpen[2])
					{
						Progress.statistics.juggernautOpen[2] = true;
						PopUpWindow.instance.Show("JUGGERNAUT3 UNLOCKED!", 1.5f);
					}
					if (value >= JUGGERNAUT4.Value)
					{
						if (!Progress.statistics.juggernautOpen[3])
						{
							Progress.statistics.juggernautOpen[3] = true;
							PopUpWindow.instance.Show("JUGGERNAUT4 UNLOCKED!", 1.5f);
						}
						if (value >= JUGGERNAUT5.Value)
						{
							if (!Progress.statistics.juggernautOpen[4])
							{
								Progress.statistics.juggernautOpen[4] = true;
								PopUpWindow.instance.Show("JUGGERNAUT5 UNLOCKED!", 1.5f);
							}
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Thresholds 50, 500 and 5000 over gunnerOpen. Example: 499 opens only GUNNER1, and 500 then
	/// adds GUNNER2 with a single popup.
	/// </summary>
	public void CheckGunner(int value)
	{
		if (value >= GUNNER1.Value)
		{
			if (!Progress.statistics.gunnerOpen[0])
			{
				Progress.statistics.gunnerOpen[0] = true;
				PopUpWindow.instance.Show("GUNNER1 UNLOCKED!", 1.5f);
			}
			if (value >= GUNNER2.Value)
			{
				if (!Progress.statistics.gunnerOpen[1])
				{
					Progress.statistics.gunnerOpen[1] = true;
					PopUpWindow.instance.Show("GUNNER2 UNLOCKED!", 1.5f);
				}
				if (value >= GUNNER3.Value)
				{
					if (!Progress.statistics.gunnerOpen[2])
					{
						Progress.statistics.gunnerOpen[2] = true;
						PopUpWindow.instance.Show("GUNNER3 UNLOCKED!", 1.5f);
					}
				}
			}
		}
	}

	/// <summary>
	/// Thresholds 5, 50 and 500 over exterminatorOpen; the same once-only flag rule applies to each
	/// tier.
	/// </summary>
	public void CheckExterminator(int value)
	{
		if (value >= EXTERMINATOR1.Value)
		{
			if (!Progress.statistics.exterminatorOpen[0])
			{
				Progress.statistics.exterminatorOpen[0] = true;
				PopUpWindow.instance.Show("EXTERMINATOR1 UNLOCKED!", 1.5f);
			}
			if (value >= EXTERMINATOR2.Value)
			{
				if (!Progress.statistics.exterminatorOpen[1])
				{
					Progress.statistics.exterminatorOpen[1] = true;
					PopUpWindow.instance.Show("EXTERMINATOR2 UNLOCKED!", 1.5f);
				}
				if (value >= EXTERMINATOR3.Value)
				{
					if (!Progress.statistics.exterminatorOpen[2])
					{
						Progress.statistics.exterminatorOpen[2] = true;
						PopUpWindow.instance.Show("EXTERMINATOR3 UNLOCKED!", 1.5f);
					}
				}
			}
		}
	}

	/// <summary>
	/// Thresholds 1000, 10000 and 100000 over magnatOpen. The comparison is &gt;=, so exactly
	/// 100000 opens all three tiers on a first call.
	/// </summary>
	public void CheckMagnat(int value)
	{
		if (value >= MAGNAT1.Value)
		{
			if (!Progress.statistics.magnatOpen[0])
			{
				Progress.statistics.magnatOpen[0] = true;
				PopUpWindow.instance.Show("MAGNAT1 UNLOCKED!", 1.5f);
			}
			if (value >= MAGNAT2.Value)
			{
				if (!Progress.statistics.magnatOpen[1])
				{
					Progress.statistics.magnatOpen[1] = true;
					PopUpWindow.instance.Show("MAGNAT2 UNLOCKED!", 1.5f);
				}
				if (value >= MAGNAT3.Value)
				{
					if (!Progress.statistics.magnatOpen[2])
					{
						Progress.statistics.magnatOpen[2] = true;
						PopUpWindow.instance.Show("MAGNAT3 UNLOCKED!", 1.5f);
					}
				}
			}
		}
	}

	/// <summary>
	/// One threshold of 100: the first call at or above it sets explorerOpen and shows the popup;
	/// later calls find the flag set and do nothing.
	/// </summary>
	public void CheckExplorer(int value)
	{
		if (value >= EXPLORER.Value)
		{
			if (!Progress.statistics.explorerOpen)
			{
				Progress.statistics.explorerOpen = true;
				PopUpWindow.instance.Show("EXPLORER UNLOCKED!", 1.5f);
			}
		}
	}

	/// <summary>
	/// One threshold of 20 guarding quartermasterOpen; once set, the flag is never cleared here.
	/// </summary>
	public void CheckQuartermaster(int value)
	{
		if (value >= QUARTERMASTER.Value)
		{
			if (!Progress.statistics.quartermasterOpen)
			{
				Progress.statistics.quartermasterOpen = true;
				PopUpWindow.instance.Show("QUARTERMASTER UNLOCKED!", 1.5f);
			}
		}
	}

	/// <summary>
	/// Thresholds 5, 15 and 25 over mechanicOpen[0..2], with the same nesting and once-only popups
	/// as CheckDestroyer.
	/// </summary>
	public void CheckMechanic(int value)
	{
		if (value >= MECHANIC1.Value)
		{
			if (!Progress.statistics.mechanicOpen[0])
			{
				Progress.statistics.mechanicOpen[0] = true;
				PopUpWindow.instance.Show("MECHANIC1 UNLOCKED!", 1.5f);
			}
			if (value >= MECHANIC2.Value)
			{
				if (!Progress.statistics.mechanicOpen[1])
				{
					Progress.statistics.mechanicOpen[1] = true;
					PopUpWindow.instance.Show("MECHANIC2 UNLOCKED!", 1.5f);
				}
				if (value >= MECHANIC3.Value)
				{
					if (!Progress.statistics.mechanicOpen[2])
					{
						Progress.statistics.mechanicOpen[2] = true;
						PopUpWindow.instance.Show("MECHANIC3 UNLOCKED!", 1.5f);
					}
				}
			}
		}
	}

	/// <summary>
	/// Integer division by 1000 truncates before each comparison. Example: 9999 gives 9, below 10,
	/// so nothing opens. 10000 gives 10 and opens DRIVER1. 150000 gives 150 and opens DRIVER1 and
	/// DRIVER2.
	/// </summary>
	public void CheckDriver(int value)
	{
		if (value / 1000 >= DRIVER1.Value)
		{
			if (!Progress.statistics.driverOpen[0])
			{
				Progress.statistics.driverOpen[0] = true;
				PopUpWindow.instance.Show("DRIVER1 UNLOCKED!", 1.5f);
			}
			if (value / 1000 >= DRIVER2.Value)
			{
				if (!Progress.statistics.driverOpen[1])
				{
					Progress.statistics.driverOpen[1] = true;
					PopUpWindow.instance.Show("DRIVER2 UNLOCKED!", 1.5f);
				}
				if (value / 1000 >= DRIVER3.Value)
				{
					if (!Progress.statistics.driverOpen[2])
					{
						Progress.statistics.driverOpen[2] = true;
						PopUpWindow.instance.Show("DRIVER3 UNLOCKED!", 1.5f);
					}
				}
			}
		}
	}

	/// <summary>
	/// One threshold of 3 guarding timekillerOpen; values below 3 leave it untouched.
	/// </summary>
	public void CheckTimekiller(int value)
	{
		if (value >= TIMEKILLER.Value)
		{
			if (!Progress.statistics.timekillerOpen)
			{
				Progress.statistics.timekillerOpen = true;
				PopUpWindow.instance.Show("TIMEKILLER UNLOCKED!", 1.5f);
			}
		}
	}

	/// <summary>
	/// One threshold of 15 guarding impregnableOpen; the flag is set before the popup is shown.
	/// </summary>
	public void CheckImpregnable(int value)
	{
		if (value >= IMPREGNABLE.Value)
		{
			if (!Progress.statistics.impregnableOpen)
			{
				Progress.statistics.impregnableOpen = true;

				PopUpWindow.instance.Show("IMPREGNABLE UNLOCKED!", 1.5f);
			}
		}
	}

	/// <summary>
	/// Thresholds 5, 15 and 25, the same as the mechanic tiers but over the separate dudeOpen
	/// flags, so the two families unlock independently.
	/// </summary>
	public void CheckDude(int value)
	{
		if (value >= DUDE1.Value)
		{
			if (!Progress.statistics.dudeOpen[0])
			{
				Progress.statistics.dudeOpen[0] = true;
				PopUpWindow.instance.Show("DUDE1 UNLOCKED!", 1.5f);
			}
			if (value >= DUDE2.Value)
			{
				if (!Progress.statistics.dudeOpen[1])
				{
					Progress.statistics.dudeOpen[1] = true;
					PopUpWindow.instance.Show("DUDE2 UNLOCKED!", 1.5f);
				}
				if (value >= DUDE3.Value)
				{
					if (!Progress.statistics.dudeOpen[2])
					{
						Progress.statistics.dudeOpen[2] = true;
						PopUpWindow.instance.Show("DUDE3 UNLOCKED!", 1.5f);
					}
				}
			}
		}
	}

	public void ShowLeaderBoards()
	{
	}

	public void SubmitScore(int score)
	{
	}

	public void SubmitDistance(int distance)
	{
	}

	public void ResetAllAchievements()
	{
	}

	public void ResetAllLeaderboards()
	{
	}

	private void OpenAch(string id, float value = 0)
	{
	}

	/// <summary>
	/// Passes the Key of every one of the thirty pairs to AchievementsManager in declaration order.
	/// Only the ids are sent; the threshold Values are used solely by the Check methods.
	/// </summary>
	private void RegisterIOSAchievements()
	{
		AchievementsManager.Instance.RegisterAchievement(DESTROYER1.Key);
		AchievementsManager.Instance.RegisterAchievement(DESTROYER2.Key);
		AchievementsManager.Instance.RegisterAchievement(DESTROYER3.Key);
		AchievementsManager.Instance.RegisterAchievement(JUGGERNAUT1.Key);
		AchievementsManager.Instance.RegisterAchievement(JUGGERNAUT2.Key);
		AchievementsManager.Instance.RegisterAchievement(JUGGERNAUT3.Key);
		AchievementsManager.Instance.RegisterAchievement(JUGGERNAUT4.Key);
		AchievementsManager.Instance.RegisterAchievement(JUGGERNAUT5.Key);
		AchievementsManager.Instance.RegisterAchievement(GUNNER1.Key);
		AchievementsManager.Instance.RegisterAchievement(GUNNER2.Key);
		AchievementsManager.Instance.RegisterAchievement(GUNNER3.Key);
		AchievementsManager.Instance.RegisterAchievement(EXTERMINATOR1.Key);
		AchievementsManager.Instance.RegisterAchievement(EXTERMINATOR2.Key);
		AchievementsManager.Instance.RegisterAchievement(EXTERMINATOR3.Key);
		AchievementsManager.Instance.RegisterAchievement(MAGNAT1.Key);
		AchievementsManager.Instance.RegisterAchievement(MAGNAT2.Key);
		AchievementsManager.Instance.RegisterAchievement(MAGNAT3.Key);
		AchievementsManager.Instance.RegisterAchievement(EXPLORER.Key);
		AchievementsManager.Instance.RegisterAchievement(QUARTERMASTER.Key);
		AchievementsManager.Instance.RegisterAchievement(MECHANIC1.Key);
		AchievementsManager.Instance.RegisterAchievement(MECHANIC2.Key);
		AchievementsManager.Instance.RegisterAchievement(MECHANIC3.Key);
		AchievementsManager.Instance.RegisterAchievement(DRIVER1.Key);
		AchievementsManager.Instance.RegisterAchievement(DRIVER2.Key);
		AchievementsManager.Instance.RegisterAchievement(DRIVER3.Key);
		AchievementsManager.Instance.RegisterAchievement(TIMEKILLER.Key);
		AchievementsManager.Instance.RegisterAchievement(IMPREGNABLE.Key);
		AchievementsManager.Instance.RegisterAchievement(DUDE1.Key);
		AchievementsManager.Instance.RegisterAchievement(DUDE2.Key);
		AchievementsManager.Instance.RegisterAchievement(DUDE3.Key);
	}
}
