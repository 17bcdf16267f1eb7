/*
 * Shows three rewarded-video buttons, for fuel, coins and a golden key, and replaces each with a
 * countdown while its cooldown runs. Cooldown start times are stored in Progress.achievements, so
 * the remaining seconds are recomputed from the current UTC time and carry over when the panel is
 * disabled. OnEnable chooses button or timer and adds the click listeners. A click shows a video
 * through AdvertWrapper, and the reward method runs only if the callback reports success. Fuel and
 * coins start a one-hour cooldown after every third reward, and the key starts a three-hour
 * cooldown after each one.
 */
using System;
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class MapVideo_new : MonoBehaviour
{
	public OfficeSuitsModel OffceSuitModelController;
	
	public Button FuelBut;
	public Button CoinsBut;
	public Button KeyBut;
	
	public GameObject FuelTimerObj;
	public GameObject KeyTimerObj;
	public GameObject CoinsTimerObj;
	
	public Text NextVideoFuel;
	public Text NextVideoKey;
	public Text NextVideoCoins;
	
	public Text CoinCurrency;
	public Text KeyCurrency;
	
	private Coroutine TimerFuelCorut;
	private Coroutine TimerKeyCorut;
	private Coroutine TimerCoinsCorut;

	/// <summary>
	/// The key timer uses the hour format because its cooldown is longer than an hour.
	/// </summary>
	private const string timeFormat = "mm:ss";
	private const string timeFormatHour = "HH:mm:ss";

	/// <summary>
	/// Frame counter read in Update; only FuelPressRevard sets it back to 0.
	/// </summary>
	private int _counter;
	
	void Start()
    {
        AdsManagerForAdMob.instance.RequestRewardedVideo();
    }
	
	void OnEnable()
	{
		FuelBut.gameObject.SetActive(false);
		FuelTimerObj.SetActive(false);
		
		// With infinite energy, both the fuel button and its timer stay hidden.
		if (!Progress.gameEnergy.isInfinite)
		{
			if(GetTimeFuel() > 0)
			{
				FuelTimerObj.SetActive(true);
				TimerFuelCorut = StartCoroutine(TimerFuelCorutine());
			}
			else
			{
				FuelBut.gameObject.SetActive(true);
			}
		}
		
		
		KeyBut.gameObject.SetActive(false);
		KeyTimerObj.SetActive(false);
		if(GetTimeKey() > 0)
		{
			KeyTimerObj.SetActive(true);
			TimerKeyCorut = StartCoroutine(TimerKeyCorutine());
		}
		else
		{
			KeyBut.gameObject.SetActive(true);
		}
		
		CoinsBut.gameObject.SetActive(false);
		CoinsTimerObj.SetActive(false);
		if(GetTimeCoins() > 0)
		{
			CoinsTimerObj.SetActive(true);
			TimerCoinsCorut = StartCoroutine(TimerCoinsCorutine());
		}
		else
		{
			CoinsBut.gameObject.SetActive(true);
		}
		
		
		// Listeners are added on every enable, and OnDisable removes them all, so repeated enables
		// do not stack duplicate handlers.
		FuelBut.onClick.AddListener(FuelPress);
		CoinsBut.onClick.AddListener(CoinPress);
		KeyBut.onClick.AddListener(KeyPress);

		// Sets the label text of the child found by AdvertWrapper.FindGameObject under each
		// button.
		AdvertWrapper.FindGameObject(CoinsBut.gameObject, "text_watch", 0 ).GetComponent<Text>().text = "1000免费";
		AdvertWrapper.FindGameObject(FuelBut.gameObject, "text_watch", 0).GetComponent<Text>().text = "1免费";
		AdvertWrapper.FindGameObject(KeyBut.gameObject, "text_watch", 0).GetComponent<Text>().text = "1免费";
	}
	
	private void FuelPress()
	{
		if (Progress.gameEnergy.isInfinite)
		{
			FuelBut.gameObject.SetActive(false);
			FuelTimerObj.SetActive(false);
			
			return;
		}
		
		// All three presses pass "GetFuel" to ShowSpilVideo, and each callback ignores a false
		// result.
		AdvertWrapper.instance.ShowSpilVideo(true, "GetFuel",  ( sucess ) =>
		{
			if (!sucess)
			{
				return;
			}

			FuelPressRevard();
		});
			
	}

	private void FuelPressRevard()
	{
		GameEnergy.AddFuel(1);
		InterfaceControllersView.OnFuelChangedAct();
		GameEnergy.SetAdvertTime();
		// Achievs[20] is compared with the three active achievement slots; only the first match,
		// in the order 1, 2, 3, is incremented.
		if (Progress.achievements.CurrentAchName1 == AchievementsNew_Config.instance.Achievs[20].Name)
		{
			Progress.achievements.CounterAch1++;
		}
		else if (Progress.achievements.CurrentAchName2 == AchievementsNew_Config.instance.Achievs[20].Name)
		{
			Progress.achievements.CounterAch2++;
		}
		else if (Progress.achievements.CurrentAchName3 == AchievementsNew_Config.instance.Achievs[20].Name)
		{
			Progress.achievements.CounterAch3++;
		}
		Progress.achievements.LastWatchVideoFuel_Map_Counter ++;
		Progress.settings.FOR_VIDEO ++;
		// On the third reward the button is hidden, the start time is stamped, the count is reset
		// and the fuel countdown begins.
		if(Progress.achievements.LastWatchVideoFuel_Map_Counter >= 3)
		{
			FuelBut.gameObject.SetActive(false);
			FuelTimerObj.SetActive(true);
			Progress.achievements.LastWatchVideoFuel_Map = DateTime.UtcNow;
			Progress.achievements.LastWatchVideoFuel_Map_Counter = 0;
			TimerFuelCorut = StartCoroutine(TimerFuelCorutine());
			_counter = 0;
		}
	}
	
	private void Update()
	{
		_counter ++;
		// Once _counter reaches 60, this check runs on every frame until FuelPressRevard resets
		// the counter. It applies the same cooldown start whenever the stored count is 3 or more.
		if (_counter >= 60)
		{
			if(Progress.achievements.LastWatchVideoFuel_Map_Counter >= 3)
			{
				FuelBut.gameObject.SetActive(false);
				FuelTimerObj.SetActive(true);
				Progress.achievements.LastWatchVideoFuel_Map = DateTime.UtcNow;
				Progress.achievements.LastWatchVideoFuel_Map_Counter = 0;
				TimerFuelCorut = StartCoroutine(TimerFuelCorutine());
			}
		}
	}
	
	/// <summary>
	/// Refreshes the countdown about once a second; when the time runs out it shows the button
	/// again and ends.
	/// </summary>
	private IEnumerator TimerFuelCorutine()
	{
		while (true)
		{
			if(GetTimeFuel() <= 0)
			{
				FuelBut.gameObject.SetActive(true);
				FuelTimerObj.SetActive(false);
				break;
			}
			else
			{
				// Remaining seconds become ticks of a DateTime counted from year 1, so "mm:ss"
				// shows minutes and seconds; 3589 displays as "59:49".
				NextVideoFuel.text = new DateTime(GetTimeFuel()*TimeSpan.TicksPerSecond).ToString(timeFormat);
			}
			// Adds up frame deltas until about one second has passed, yielding one frame at a
			// time.
			float timer = 1;
			while (timer > 0)
			{
				timer -= Time.deltaTime;
				yield return null;
			}
		}
	}
	
	private int GetTimeFuel()
	{
		// Seconds left of a one-hour cooldown: a stamp 10 s ago gives 3600 - 10 - 1 = 3589. A
		// value of 0 or less means the video is available.
		return (3600)-(int)(DateTime.UtcNow - Progress.achievements.LastWatchVideoFuel_Map).TotalSeconds - 1;
	}
	
	private void CoinPress()
	{
		AdvertWrapper.instance.ShowSpilVideo(true, "GetFuel", ( sucess ) =>
		{
			if (!sucess)
			{
				return;
			}

			CoinVideoRevard();
		});
	}

	private void CoinVideoRevard()
	{
		// The coin reward adds 1000 and refreshes the display. Achievs[21] is checked in the same
		// way as the fuel reward, and a one-hour cooldown starts after every third watch.
		Progress.game.currency += 1000;
		CoinCurrency.text = Progress.game.currency.ToString();
		if (Progress.achievements.CurrentAchName1 == AchievementsNew_Config.instance.Achievs[21].Name)
		{
			Progress.achievements.CounterAch1++;
		}
		else if (Progress.achievements.CurrentAchName2 == AchievementsNew_Config.instance.Achievs[21].Name)
		{
			Progress.achievements.CounterAch2++;
		}
		else if (Progress.achievements.CurrentAchName3 == AchievementsNew_Config.instance.Achievs[21].Name)
		{
			Progress.achievements.CounterAch3++;
		}
		Progress.achievements.LastWatchVideoCoins_Map_Counter ++;
		if(Progress.achievements.LastWatchVideoCoins_Map_Counter >= 3)
		{
			CoinsBut.gameObject.SetActive(false);
			CoinsTimerObj.SetActive(true);
			Progress.achievements.LastWatchVideoCoins_Map = DateTime.UtcNow;
			Progress.achievements.LastWatchVideoCoins_Map_Counter = 0;
			TimerCoinsCorut = StartCoroutine(TimerCoinsCorutine());
		}
	}
	
	/// <summary>
	/// Same one-second refresh loop as the fuel timer, applied to the coin cooldown.
	/// </summary>
	private IEnumerator TimerCoinsCorutine()
	{
		while (true)
		{
			if(GetTimeCoins() <= 0)
			{
				CoinsBut.gameObject.SetActive(true);
				CoinsTimerObj.SetActive(false);
				break;
			}
			else
			{
				NextVideoCoins.text = new DateTime(GetTimeCoins()*TimeSpan.TicksPerSecond).ToString(timeFormat);
			}
			float timer = 1;
			while (timer > 0)
			{
				timer -= Time.deltaTime;
				yield return null;
			}
		}
	}
	
	private int GetTimeCoins()
	{
		return (3600)-(int)(DateTime.UtcNow - Progress.achievements.LastWatchVideoCoins_Map).TotalSeconds - 1;
	}
	
	private void KeyPress()
	{
		AdvertWrapper.instance.ShowSpilVideo(true, "GetFuel",( sucess ) =>
		{
			if (!sucess)
			{
				return;
			}

			KeyPressRevard();
		});
		
	}

	private void KeyPressRevard()
	{
		// Each key reward starts the three-hour cooldown at once; there is no watch counter.
		Progress.game.goldenKeys ++;
		KeyCurrency.text = Progress.game.goldenKeys.ToString();
		OffceSuitModelController.ChangeSuit("");
		KeyBut.gameObject.SetActive(false);
		KeyTimerObj.SetActive(true);
		Progress.achievements.LastWatchVideoKey_Map = System.DateTime.UtcNow;
		TimerKeyCorut = StartCoroutine(TimerKeyCorutine());
	}
	
	private IEnumerator TimerKeyCorutine()
	{
		while (true)
		{
			if(GetTimeKey() <= 0)
			{
				KeyBut.gameObject.SetActive(true);
				KeyTimerObj.SetActive(false);
				break;
			}
			else
			{
				// With the hour format, 10799 seconds displays as "02:59:59".
				NextVideoKey.text = new DateTime(GetTimeKey()*TimeSpan.TicksPerSecond).ToString(timeFormatHour);
			}
			float timer = 1;
			while (timer > 0)
			{
				timer -= Time.deltaTime;
				yield return null;
			}
		}
	}
	
	private int GetTimeKey()
	{
		// Three-hour cooldown: 10800 minus elapsed seconds minus 1, which gives 10799 just after a
		// watch.
		return (10800)-(int)(DateTime.UtcNow - Progress.achievements.LastWatchVideoKey_Map).TotalSeconds - 1;
	}
	
	void OnDisable()
	{
		// The null checks are needed because a timer only starts while its cooldown is running;
		// each handle is cleared after it is stopped.
		if (TimerFuelCorut != null)
		{
			StopCoroutine(TimerFuelCorut);
			TimerFuelCorut = null;
		}
		if (TimerKeyCorut != null)
		{
			StopCoroutine(TimerKeyCorut);
			TimerKeyCorut = null;
		}
		if (TimerCoinsCorut != null)
		{
			StopCoroutine(TimerCoinsCorut);
			TimerCoinsCorut = null;
		}
		FuelBut.onClick.RemoveAllListeners();
		CoinsBut.onClick.RemoveAllListeners();
		KeyBut.onClick.RemoveAllListeners();
	}
	
}
