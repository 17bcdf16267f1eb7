/*
 * Shows and hides badge objects on the market's location and section buttons, depending on what
 * the player can currently buy or play. Setup loads upgrade prices from the "shopData" XML in
 * Resources, clears the badges, then re-runs every section check. Static Action hooks let other
 * scripts report a button click or ask for a refresh. OnEnable subscribes to them and OnDisable
 * removes the same handlers; a UI reset re-runs Setup. Each check skips while the player is at the
 * location its badge points to, and when it shows a section badge it also shows that section's
 * location badge.
 */
using System;
using UnityEngine;

using System.Linq;

public class MarketNotificator : MonoBehaviour
{
	/// <summary>
	/// Map, Garage, Office and Playroom name location badges; Cars, Upgrades, Suits and Guns name
	/// section badges shown with the Garage or Office badge.
	/// </summary>
	public enum MarketNotificationButtonTypes
	{
		Map,
		Garage,
		Office,
		Playroom,
		Cars,
		Upgrades,
		Suits,
		Guns
	}

	/// <summary>
	/// Shape of the deserialized XML; each int array holds one part's upgrade prices, indexed by
	/// the car's current level for that part.
	/// </summary>
	[Serializable]
	public class Car
	{
		public string name;
		/// <summary>
		/// Six entries for levels 0 to 5; CheckUpgrades never reads index 5, because level 5 counts
		/// as fully upgraded.
		/// </summary>
		public int[] armor = new int[6];
		public int[] launcher = new int[6];
		public int[] recharger = new int[6];
		public int[] ram = new int[6];
		public int[] wheels = new int[6];
	}

	[Serializable]
	public class ShopData
	{
		/// <summary>
		/// Default size two; CheckUpgrades only looks up cars at shop index 0 or 1, matching them
		/// by name.
		/// </summary>
		public Car[] Cars = new Car[2];
	}

	/// <summary>
	/// Static so other scripts can trigger refreshes without a reference; the empty delegate
	/// default lets them invoke with no subscriber and no null check.
	/// </summary>
	public static Action<MarketNotificationButtonTypes> OnNotificationButtonClickAct = delegate {};
	public static Action OnRefreshNotificationNeededAct = delegate {};
	public static Action OnRefreshPlayroomNotificationNeededAct = delegate {};
	/// <summary>
	/// The bool becomes onlyRemove: true only clears a badge when nothing qualifies, false only
	/// shows it when something does.
	/// </summary>
	public static Action<bool> OnRefreshCarsNeeded = delegate {};
	public static Action<bool> OnRefreshUpgradesNeeded = delegate {};
	public static Action<bool> OnRefreshSuitsNeeded = delegate {};
	public static Action<bool> OnRefreshGunsNeeded = delegate {};

	[SerializeField] private GameObject _mapNotificator;
	[SerializeField] private GameObject _garageNotificator;
	[SerializeField] private GameObject _officeNotificator;
	[SerializeField] private GameObject _playroomNotificator;
	[SerializeField] private GameObject _suitsNotificator;
	[SerializeField] private GameObject _gunsNotificator;
	[SerializeField] private GameObject _carsNotificator;
	[SerializeField] private GameObject _upgradesNotificator;

	public ShopData shopData;

	/// <summary>
	/// Reads and deserializes the asset on every call; if the load returns nothing, the cast yields
	/// null and reading .text throws.
	/// </summary>
	public static ShopData GetShopData()
	{
	    TextAsset shopDataXml  = Resources.Load("shopData") as TextAsset;
	    ShopData shopData = XML.Deserialize<ShopData>(shopDataXml.text);
	    	    
		return shopData;
	}

	void OnEnable()
	{
		// Runs before subscribing, so the badges are correct as soon as the object is enabled.
		Setup ();

		OnNotificationButtonClickAct += OnButtonWithNotifiicationClick;
		OnRefreshNotificationNeededAct += CheckNotifications;
		OnRefreshPlayroomNotificationNeededAct += CheckPlayroomNotification;
		OnRefreshCarsNeeded += CheckCars;
		OnRefreshUpgradesNeeded += CheckUpgrades;
		OnRefreshSuitsNeeded += CheckSuits;
		OnRefreshGunsNeeded += CheckGuns;

		// A UI reset reloads shop data and recomputes every badge.
		InterfaceControllersView.OnReset += Setup;
	}

	void Setup ()
	{
		shopData = GetShopData();
		
		CheckNotifications();
		CheckPlayroomNotification();
	}

	void OnDisable()
	{
		OnNotificationButtonClickAct -= OnButtonWithNotifiicationClick;
		OnRefreshNotificationNeededAct -= CheckNotifications;
		OnRefreshPlayroomNotificationNeededAct -= CheckPlayroomNotification;
		OnRefreshCarsNeeded -= CheckCars;
		OnRefreshUpgradesNeeded -= CheckUpgrades;
		OnRefreshSuitsNeeded -= CheckSuits;
		OnRefreshGunsNeeded -= CheckGuns;

		InterfaceControllersView.OnReset -= Setup;
	}
	
	/// <summary>
	/// Only hides the pressed button's badge and runs no check, so the badge stays hidden until a
	/// later refresh.
	/// </summary>
	void OnButtonWithNotifiicationClick(MarketNotificationButtonTypes buttonType)
	{
		switch (buttonType)
		{
			case MarketNotificationButtonTypes.Map:
				_mapNotificator.SetActive(false);
				break;
			case MarketNotificationButtonTypes.Garage:
				_garageNotificator.SetActive(false);
				break;
			case MarketNotificationButtonTypes.Office:
				_officeNotificator.SetActive(false);
				break;
			case MarketNotificationButtonTypes.Playroom:
			    _playroomNotificator.SetActive(false);
				break;
			case MarketNotificationButtonTypes.Cars:
				_carsNotificator.SetActive(false);
				break;
			case MarketNotificationButtonTypes.Upgrades:
				_upgradesNotificator.SetActive(false);
				break;
			case MarketNotificationButtonTypes.Suits:
				_suitsNotificator.SetActive(false);
				break;
			case MarketNotificationButtonTypes.Guns:
				_gunsNotificator.SetActive(false);
				break;
			default:
				Debug.LogError("No such button found");
				break;
		}
	}

	void CheckPlayroomNotification()
	{
		// Cleared first so CheckPlayroom only ever has to turn it on.
		if(_playroomNotificator != null)
		{
		    _playroomNotificator.SetActive(false);
		}
		else
		{
			Debug.Log("_playroomNotificator - null");
		}

		CheckPlayroom();
	}

	/// <summary>
	/// Clears every badge except playroom, then runs each section check with onlyRemove false. A
	/// badge ends visible only if a check finds something, and a location badge is turned back on
	/// by any of its sections, e.g. garage by cars or upgrades.
	/// </summary>
	void CheckNotifications()
	{
		_mapNotificator.SetActive(false);
		_garageNotificator.SetActive(false);
		_officeNotificator.SetActive(false);
		_suitsNotificator.SetActive(false);
		_gunsNotificator.SetActive(false);
		_carsNotificator.SetActive(false);
		_upgradesNotificator.SetActive(false);
		
		CheckSuits(false);
		CheckGuns(false);
		CheckCars(false);
		CheckUpgrades(false);
	}

	void CheckCars(bool onlyRemove = false)
	{
		// While in the Garage the badges are left as they are.
		if(InterfaceControllersView.currentLocation == InterfaceControllersView.Location.Garage)
		{
			return;
		}

		bool needShow = false;

		// Stops at the first unbought, non-premium car whose price fits the currency; e.g. price
		// 1000 with currency 1200 shows the badge.
		foreach(var car in ShopManager.instance.cars)
		{
			if(!Progress.game.carsBought[car.name] && !car.isPremium && car.price <= Progress.game.currency)
			{
				needShow = true;
				break;
			}
		}

		if(needShow && !onlyRemove)
		{
		    _garageNotificator.SetActive(true);
			_carsNotificator.SetActive(true);
		}

		// The remove path hides only the cars badge and leaves the garage badge alone.
		if(onlyRemove && !needShow)
		{
			_carsNotificator.SetActive(false);
		}
	}

	void CheckUpgrades(bool onlyRemove = false)
	{
		if(InterfaceControllersView.currentLocation == InterfaceControllersView.Location.Garage)
		{
			return;
		}
		
		// Position of the active car in the shop list; only indices 0 and 1 go on, matching the
		// shop data.
		var shopRealCarIndex = ShopManager.instance.cars.IndexOf(ShopManager.instance.cars.Find(item => item.name == Progress.game.activeBobCar));
		
		if(shopRealCarIndex >= 2)
		{
			return;
		}
		
	    // First throws if the shop data has no car with the active car's name.
	    var carData = shopData.Cars.First(car => car.name == Progress.game.activeBobCar);
		var carUpgrades = Progress.GetCar(shopRealCarIndex);
		
		// Each part's next price is read at its current level. A maxed part (level 5) gets 0 and
		// is dropped by the != 5 tests below. E.g. armor level 2 with armor[2] = 300 and currency
		// 500 makes upgradeAvailable true.
		var armor = carUpgrades.armorActLev == 5 ? 0 : carData.armor[carUpgrades.armorActLev];
		var launcher = carUpgrades.launcherActLev == 5 ? 0 : carData.launcher[carUpgrades.launcherActLev];
		var recharger = carUpgrades.rechargerActLev == 5 ? 0 : carData.recharger[carUpgrades.rechargerActLev];
		var ram = carUpgrades.ramActLev == 5 ? 0 : carData.ram[carUpgrades.ramActLev];
		var wheels = carUpgrades.wheelsActLev == 5 ? 0 : carData.wheels[carUpgrades.wheelsActLev];
		
		// && binds tighter than ||, so each line is one part that is both not maxed and
		// affordable.
		var upgradeAvailable = carUpgrades.armorActLev != 5 && Progress.game.currency >= armor ||
		    carUpgrades.launcherActLev != 5 && Progress.game.currency >= launcher ||
		    carUpgrades.rechargerActLev != 5 && Progress.game.currency >= recharger ||
		    carUpgrades.ramActLev != 5 && Progress.game.currency >= ram ||
		    carUpgrades.wheelsActLev != 5 && Progress.game.currency >= wheels;

		if(upgradeAvailable && !onlyRemove)
		{
		    _garageNotificator.SetActive(true);
			_upgradesNotificator.SetActive(true);
		}
		
		// Unlike CheckCars, this remove path also hides the garage badge.
		if(onlyRemove && !upgradeAvailable)
		{
			_upgradesNotificator.SetActive(false);
			_garageNotificator.SetActive(false);
		}
	}

	void CheckSuits(bool onlyRemove = false)
	{
		// Suits and guns are not checked while in the Office.
		if(InterfaceControllersView.currentLocation == InterfaceControllersView.Location.Office)
		{
			return;
		}

		bool needShow = false;

		foreach(var suit in ShopManager.instance.suits)
		{
			// A suit qualifies if it is unbought and a set key requirement is met. A requirement
			// of 0 counts as not set, so a suit needing 0 of both key types never qualifies; e.g.
			// silverKeysToOpen 3 with 3 silver keys qualifies.
			if(!Progress.Player.boughtSuits[suit.name] && 
				((suit.silverKeysToOpen > 0 && Progress.game.silverKeys >= suit.silverKeysToOpen) ||
				(suit.goldenKeysToOpen > 0 && Progress.game.goldenKeys >= suit.goldenKeysToOpen)))
			{
				needShow = true;
				break;
			}
		}

		if(needShow && !onlyRemove)
		{
		    _officeNotificator.SetActive(true);
			_suitsNotificator.SetActive(true);
		}

		if(onlyRemove && !needShow)
		{
			_suitsNotificator.SetActive(false);
		}
	}

	void CheckGuns(bool onlyRemove = false)
	{
		if(InterfaceControllersView.currentLocation == InterfaceControllersView.Location.Office)
		{
		    return;
		}

		bool needShow = false; 

		foreach(var gun in ShopManager.instance.guns)
		{
			if(!Progress.Player.boughtGuns[gun.name] && gun.price <= Progress.game.currency)
			{
				needShow = true;
				break;
			}
		}

		if(needShow && !onlyRemove)
		{
		    _officeNotificator.SetActive(true);
			_gunsNotificator.SetActive(true);
		}

		// Hides both the guns badge and the office badge.
		if(onlyRemove && !needShow)
		{
			_gunsNotificator.SetActive(false);
			_officeNotificator.SetActive(false);
		}
	}

	/// <summary>
	/// Only shows the badge; any playable mini-game or a candy count above zero qualifies.
	/// </summary>
	void CheckPlayroom()
	{
		if(InterfaceControllersView.currentLocation == InterfaceControllersView.Location.Playroom)
		{
			return;
		}

		if (MiniGamesTimerManager.Instance.CanPlayGameMan() || MiniGamesTimerManager.Instance.CanPlayHidden() || Progress.game.candy > 0)
		{
		    if (_playroomNotificator)
		    {
		        _playroomNotificator.SetActive(true);
		    }
		}
	}
}
