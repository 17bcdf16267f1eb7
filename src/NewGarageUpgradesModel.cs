/*
 * Drives the garage upgrade screen for the active car. It loads per-car prices from an XML
 * resource, reads and changes the saved upgrade levels in Progress, and pushes labels, prices,
 * progress bars and car previews into a NewGarageUpgradesView. The view calls Init first, which
 * stores the view, loads shop data and resolves the active car. OnUpgradesPanelOpened then
 * supplies the CarController and decides whether the car can be upgraded. Scroll buttons rotate
 * which upgrade types the slots show, buy buttons route through OnButtonUpgradeClick to a per-type
 * purchase handler, and info buttons toggle descriptions and preview the next level on the car
 * model.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Lorvizo.Analytics;

public class NewGarageUpgradesModel : MonoBehaviour
{
    /// <summary>
    /// Set by Init; every refresh and description call reaches the containers through it, so Init
    /// must run before them.
    /// </summary>
    private NewGarageUpgradesView _view;
    /// <summary>
    /// Copied from Progress.game.activeBobCar in OnCarChanged; GetCountOfUpgrades switches on it.
    /// </summary>
    private string currentCarName;

	/// <summary>
	/// Cached Progress.game; purchases deduct currency through this reference, and OnReset re-reads
	/// it.
	/// </summary>
	private Progress.Game _progressGame;
    /// <summary>
    /// Saved upgrade levels of the active car; purchases raise its level fields and the refresh
    /// methods read them.
    /// </summary>
    private Progress.CarUpgrades _progressUpgrades;

    private ShopData _shopData;
    /// <summary>
    /// Price table of the active car from _shopData; it is only reassigned when the active car is
    /// Anihilator or Alligator, otherwise it keeps its previous value.
    /// </summary>
    private Car _currentCarShopData;

    private CarController _carController;
    /// <summary>
    /// True only for Alligator or Anihilator; when false, prices show as max and progress bars show
    /// as full.
    /// </summary>
    private bool _carIsUpgreadable;

    /// <summary>
    /// Static hook that any code may invoke to clear descriptions and previews; the empty delegate
    /// means it can be invoked without a null check.
    /// </summary>
    public static Action OnSomethingClick = delegate { };

    /// <summary>
    /// _countOfTypes bounds the wrap in ChangeIndexes, _countOfItems is the number of slots, and
    /// _indexes holds the upgrade type index shown in each slot.
    /// </summary>
    private int _countOfTypes = 5;
    private int _countOfItems = 5;
    private List<int> _indexes = new List<int>();

    [Serializable]
    public class ShopData
    {
        /// <summary>
        /// Filled from the XML resource; OnCarChanged picks an entry by name.
        /// </summary>
        public Car[] Cars = new Car[2];
    }

    [Serializable]
    public class Car
    {
        public string name;
        /// <summary>
        /// Each array is a price per level: a purchase charges the value at the current level n and
        /// then moves the level to n+1.
        /// </summary>
        public int[] armor = new int[6];
        public int[] launcher = new int[6];
        public int[] recharger = new int[6];
        public int[] ram = new int[6];
        public int[] wheels = new int[6];
    }

    /// <summary>
    /// Selects which price array and which level field a container uses; OnButtonUpgradeClick
    /// dispatches on it.
    /// </summary>
    public enum UpgradeType
    {
        Armor = 0,
        Launcher = 1,
        Reloader = 2,
        Ram = 3,
        Wheels = 4
    }

    /// <summary>
    /// Loads the shopData TextAsset from Resources and deserializes it with the XML helper; if the
    /// asset is missing, the as-cast yields null and reading .text throws.
    /// </summary>
    public static ShopData GetShopData()
    {
        TextAsset loadFiles = Resources.Load("shopData") as TextAsset;
        ShopData shopData = XML.Deserialize<ShopData>(loadFiles.text);
        return shopData;
    }


    /// <summary>
    /// Paired with OnDisable so a disabled model stops receiving swipe, reset and click events.
    /// </summary>
    public void OnEnable()
    {
        InterfaceControllersView.OnSwipeStartAct += OnSwipeStartAct;
        InterfaceControllersView.OnReset += OnReset;
        OnSomethingClick += ClearDescriptionsAndPreviews;
    }

    /// <summary>
    /// Re-resolves the active car first so that ChangeIndexes(0), which redraws labels and prices
    /// without moving the slots, uses that car's levels; then re-reads the cached game progress.
    /// </summary>
    void OnReset()
    {
        OnCarChanged();
        ChangeIndexes(0);
        _progressGame = Progress.game;
    }

    /// <summary>
    /// Any swipe, whatever its argument, clears descriptions and previews.
    /// </summary>
    private void OnSwipeStartAct(int obj)
    {
        ClearDescriptionsAndPreviews();
    }

    public void OnDisable()
    {
        InterfaceControllersView.OnReset -= OnReset;
        InterfaceControllersView.OnSwipeStartAct -= OnSwipeStartAct;
        OnSomethingClick -= ClearDescriptionsAndPreviews;
    }

    /// <summary>
    /// Fills _indexes with 0 to _countOfItems-1 before ChangeIndexes(0), which reads _indexes by
    /// slot to label and draw every container.
    /// </summary>
    public void Init(NewGarageUpgradesView view)
    {
        _view = view;

		_progressGame = Progress.game;
        _shopData = GetShopData();
        OnCarChanged();

        for (int i = 0; i < _countOfItems; i++)
        {
            _indexes.Add(i);
        }

        ChangeIndexes(0);
    }

    public void OnCarChanged()
    {
        // Finds the active car's position in ShopManager's list and uses that same position in
        // Progress.cars, so both must be in the same order and contain the active car's name.
        int i = ShopManager.instance.cars.IndexOf(ShopManager.instance.cars.Find(item => item.name == Progress.game.activeBobCar));
        currentCarName = Progress.game.activeBobCar;
        _progressUpgrades = Progress.cars[i];

        // Only these two names get a price table; the same pair sets _carIsUpgreadable in
        // OnUpgradesPanelOpened.
        if (currentCarName == "Anihilator" || currentCarName == "Alligator")
        {
            _currentCarShopData = _shopData.Cars.First(car => car.name == currentCarName);
        }
    }

    /// <summary>
    /// Shifts every slot's type index by difference and wraps it into 0.._countOfTypes-1. Example
    /// with difference -1 from 0,1,2,3,4: the first slot becomes -1 and wraps to 4, giving
    /// 4,0,1,2,3. The wrap only catches values landing exactly on -1 or _countOfTypes, so callers
    /// pass -1, 0 or 1.
    /// </summary>
    public void ChangeIndexes(int difference)
    {
        for (int i = 0; i < _countOfItems; i++)
        {
            _indexes[i] = _indexes[i] + difference;

            if (_indexes[i] == -1)
                _indexes[i] = _countOfTypes - 1;

            if (_indexes[i] == _countOfTypes)
                _indexes[i] = 0;
        }

        for (int i = 0; i < _countOfItems; i++)
        {
            // Labels each slot with the name of the ShopManager upgrade at its type index.
            _view.SetItemType(i, ShopManager.instance.upgrades[_indexes[i]].name);
        }

        // Prices and progress are redrawn after relabelling, then open descriptions and previews
        // are cleared because a slot may now show another type.
        RefreshUpgrades();
        ClearDescriptionsAndPreviews();
    }

    public void OnButtonLeftScrollClick()
    {
		// Scroll handlers do nothing while the scroller blocks button clicks.
		if (InterfacesScroller.ButtonClickIsBlocked()) return;

        Audio.PlayAction(Audio.Action.OnClick);
        ChangeIndexes(-1);
    }

    public void OnButtonRightScrollClick()
    {
		if (InterfacesScroller.ButtonClickIsBlocked()) return;

        Audio.PlayAction(Audio.Action.OnClick);
        ChangeIndexes(1);
    }

    /// <summary>
    /// Supplies the CarController that purchases and previews update, resets the armor upgrader
    /// state to 0 when an upgrader exists, re-resolves the active car and sets the upgradable flag.
    /// </summary>
    public void OnUpgradesPanelOpened(CarController currentCar)
    {
        _carController = currentCar;

        if (_carController.carUpgrader)
        {
            _carController.carUpgrader.armorUpgrade.currentState = 0;
        }

        OnCarChanged();

        _carIsUpgreadable = Progress.game.activeBobCar == "Alligator" || Progress.game.activeBobCar == "Anihilator";
    }

    /// <summary>
    /// Runs after a successful purchase: asks the market to refresh guns and suits, plays the
    /// container's upgrade animation and shows an upgrade ad.
    /// </summary>
    private void OnSomethingBought(NewGarageUpgradeContainer container)
    {
        MarketNotificator.OnRefreshGunsNeeded(true);
        MarketNotificator.OnRefreshSuitsNeeded(true);

        container.ShowUpgradeAnim();

        AdvertWrapper.ShowUpgradeAd();
    }

    /// <summary>
    /// Purchase flow shared by the five type handlers: check funds for the price at the current
    /// level, deduct it, notify currency listeners, raise the level, log analytics, redraw this
    /// container with the new level, update the car model, count the mechanic achievement and run
    /// OnSomethingBought. Example: at armor level 0 it charges armor[0], the level becomes 1 and
    /// the container then shows armor[1].
    /// </summary>
    public void OnArmorClick(NewGarageUpgradeContainer container)
    {
        if (InterfacesScroller.ButtonClickIsBlocked()) return;
        // Clearing first puts the car model back to its bought levels before the real level
        // changes.
        ClearDescriptionsAndPreviews();

        if (IsEnoughCurrency(Progress.game.currency, _currentCarShopData.armor[_progressUpgrades.armorActLev]))
        {
            Audio.PlayAction(Audio.Action.OnUpgradeCar);

            _progressGame.currency -= _currentCarShopData.armor[_progressUpgrades.armorActLev];

            // The currency event is only raised when something is subscribed.
            if (InterfaceControllersView.OnCurrencyChangedAct != null) InterfaceControllersView.OnCurrencyChangedAct();

            _progressUpgrades.armorActLev += 1;

            AnalyticsManager.Log_Event("upgrades", _currentCarShopData.name, "armor", -1);

            SetUpgradePrice(container, UpgradeType.Armor, _progressUpgrades.armorActLev);
            SetUpgradeProgress(container, UpgradeType.Armor, _progressUpgrades.armorActLev);

            if (_carController.carUpgrader) _carController.carUpgrader.SetUpgrade("Armor", _progressUpgrades.armorActLev);

			Progress.achievements.Mechanic.IncreaseCounter (1);
            OnSomethingBought(container);
        }
        else
        {
            InterfaceControllersView.OnNotEnoughtCurrencyAct();
        }
    }

    /// <summary>
    /// Same flow as OnArmorClick, applied to the launcher level.
    /// </summary>
    public void OnLauncherClick(NewGarageUpgradeContainer container)
    {
		if (InterfacesScroller.ButtonClickIsBlocked()) return;
        ClearDescriptionsAndPreviews();

        if (IsEnoughCurrency(_progressGame.currency, _currentCarShopData.launcher[_progressUpgrades.launcherActLev]))
        {
            Audio.PlayAction(Audio.Action.OnUpgradeCar);

            _progressGame.currency -= _currentCarShopData.launcher[_progressUpgrades.launcherActLev];

            if (InterfaceControllersView.OnCurrencyChangedAct != null) InterfaceControllersView.OnCurrencyChangedAct();

            _progressUpgrades.launcherActLev += 1;

            AnalyticsManager.Log_Event("upgrades", "bought", "launcher", -1);

            SetUpgradePrice(container, UpgradeType.Launcher, _progressUpgrades.launcherActLev);
            SetUpgradeProgress(container, UpgradeType.Launcher, _progressUpgrades.launcherActLev);

            if (_carController.carUpgrader) _carController.carUpgrader.SetUpgrade("Launcher", _progressUpgrades.launcherActLev);

			Progress.achievements.Mechanic.IncreaseCounter (1);
            OnSomethingBought(container);
        }
        else
        {
            Audio.PlayAction(Audio.Action.OnClick);
            InterfaceControllersView.OnNotEnoughtCurrencyAct();

        }

    }

    /// <summary>
    /// Same flow for the recharger level, which the enum and the upgrader call Reloader.
    /// </summary>
    public void OnRechargerClick(NewGarageUpgradeContainer container)
    {
		if (InterfacesScroller.ButtonClickIsBlocked()) return;
        ClearDescriptionsAndPreviews();
        if (IsEnoughCurrency(_progressGame.currency, _currentCarShopData.recharger[_progressUpgrades.rechargerActLev]))
        {
            Audio.PlayAction(Audio.Action.OnUpgradeCar);

            _progressGame.currency -= _currentCarShopData.recharger[_progressUpgrades.rechargerActLev];

            if (InterfaceControllersView.OnCurrencyChangedAct != null) InterfaceControllersView.OnCurrencyChangedAct();

            _progressUpgrades.rechargerActLev += 1;

            AnalyticsManager.Log_Event("upgrades", _currentCarShopData.name, "reloader", -1);

            SetUpgradePrice(container, UpgradeType.Reloader, _progressUpgrades.rechargerActLev);
            SetUpgradeProgress(container, UpgradeType.Reloader, _progressUpgrades.rechargerActLev);

            if (_carController.carUpgrader) _carController.carUpgrader.SetUpgrade("Reloader", _progressUpgrades.rechargerActLev);

			Progress.achievements.Mechanic.IncreaseCounter (1);
            OnSomethingBought(container);
        }
        else
        {
            Audio.PlayAction(Audio.Action.OnClick);
            InterfaceControllersView.OnNotEnoughtCurrencyAct();
        }
    }

    /// <summary>
    /// Same flow for the ram level.
    /// </summary>
    public void OnRamClick(NewGarageUpgradeContainer container)
    {
		if (InterfacesScroller.ButtonClickIsBlocked()) return;
        ClearDescriptionsAndPreviews();

        if (IsEnoughCurrency(_progressGame.currency, _currentCarShopData.ram[_progressUpgrades.ramActLev]))
        {
            Audio.PlayAction(Audio.Action.OnUpgradeCar);
            _progressGame.currency -= _currentCarShopData.ram[_progressUpgrades.ramActLev];

            if (InterfaceControllersView.OnCurrencyChangedAct != null) InterfaceControllersView.OnCurrencyChangedAct();

            _progressUpgrades.ramActLev += 1;

            AnalyticsManager.Log_Event("upgrades", _currentCarShopData.name, "ram", -1);

            SetUpgradePrice(container, UpgradeType.Ram, _progressUpgrades.ramActLev);
            SetUpgradeProgress(container, UpgradeType.Ram, _progressUpgrades.ramActLev);

            if (_carController.carUpgrader) _carController.carUpgrader.SetUpgrade("Ram", _progressUpgrades.ramActLev);

			Progress.achievements.Mechanic.IncreaseCounter (1);
            OnSomethingBought(container);
        }
        else
        {
            Audio.PlayAction(Audio.Action.OnClick);
            InterfaceControllersView.OnNotEnoughtCurrencyAct();
        }
    }

    /// <summary>
    /// Same flow for the wheels level, with an extra physics step on the car.
    /// </summary>
    public void OnWheelsClick(NewGarageUpgradeContainer container)
    {
		if (InterfacesScroller.ButtonClickIsBlocked()) return;
        ClearDescriptionsAndPreviews();

        if (IsEnoughCurrency(_progressGame.currency, _currentCarShopData.wheels[_progressUpgrades.wheelsActLev]))
        {
            Audio.PlayAction(Audio.Action.OnUpgradeCar);

            _progressGame.currency -= _currentCarShopData.wheels[_progressUpgrades.wheelsActLev];

            if (InterfaceControllersView.OnCurrencyChangedAct != null) InterfaceControllersView.OnCurrencyChangedAct();

            _progressUpgrades.wheelsActLev += 1;

            AnalyticsManager.Log_Event("upgrades", _currentCarShopData.name, "wheels", -1);

            SetUpgradePrice(container, UpgradeType.Wheels, _progressUpgrades.wheelsActLev);
            SetUpgradeProgress(container, UpgradeType.Wheels, _progressUpgrades.wheelsActLev);

            if (_carController.carUpgrader)
            {
                _carController.carUpgrader.SetUpgrade("Wheels", _progressUpgrades.wheelsActLev);

                // Sets every Rigidbody2D on the car object and its children to kinematic, so
                // physics no longer moves them after the wheel upgrade is applied.
                Rigidbody2D[] wheels = _carController.GetComponentsInChildren<Rigidbody2D>();
                foreach (var wheel in wheels)
                {
                    wheel.isKinematic = true;
                }
            }

			Progress.achievements.Mechanic.IncreaseCounter (1);
            OnSomethingBought(container);
        }
        else
        {
            Audio.PlayAction(Audio.Action.OnClick);
            InterfaceControllersView.OnNotEnoughtCurrencyAct();
        }
    }

    /// <summary>
    /// Redraws the price and progress of every container from the saved levels.
    /// </summary>
    public void RefreshUpgrades()
    {
        RefreshAllPrices();
        RefreshAllProgress();
    }

    /// <summary>
    /// Shows max price once the level reaches the car's upgrade count or the car is not upgradable;
    /// otherwise shows the matching array's price at that level. Example: Anihilator has 3 levels,
    /// so at level 3 the container shows max, while at level 2 it shows the price at index 2.
    /// </summary>
    void SetUpgradePrice(NewGarageUpgradeContainer container, UpgradeType type, int upgLevel)
    {
        if (upgLevel >= GetCountOfUpgrades() || !_carIsUpgreadable)
        {
            container.SetMaxPrice();
            return;
        }

        switch (type)
        {
            case UpgradeType.Armor:
                container.SetItemPrice(_currentCarShopData.armor[upgLevel]);
                break;

            case UpgradeType.Launcher:
                container.SetItemPrice(_currentCarShopData.launcher[upgLevel]);
                break;

            case UpgradeType.Reloader:
                container.SetItemPrice(_currentCarShopData.recharger[upgLevel]);
                break;

            case UpgradeType.Ram:
                container.SetItemPrice(_currentCarShopData.ram[upgLevel]);
                break;

            case UpgradeType.Wheels:
                container.SetItemPrice(_currentCarShopData.wheels[upgLevel]);
                break;
        }
    }

    /// <summary>
    /// Number of purchasable levels per car: 3 for Anihilator, 5 for Alligator and any other name.
    /// </summary>
    int GetCountOfUpgrades()
    {
        switch (currentCarName)
        {
            case "Alligator":
                return 5;

            case "Anihilator":
                return 3;

            default:
                return 5;
        }
    }

    /// <summary>
    /// Non-upgradable cars get a full bar by passing the upgrade count; upgradable cars show their
    /// saved level for the type.
    /// </summary>
    void SetUpgradeProgress(NewGarageUpgradeContainer container, UpgradeType type, int level)
    {
        switch (type)
        {
            case UpgradeType.Armor:
                container.SetProgress(_carIsUpgreadable ? _progressUpgrades.armorActLev : GetCountOfUpgrades());
                break;

            case UpgradeType.Launcher:
                container.SetProgress(_carIsUpgreadable ? _progressUpgrades.launcherActLev : GetCountOfUpgrades());
                break;

            case UpgradeType.Reloader:
                container.SetProgress(_carIsUpgreadable ? _progressUpgrades.rechargerActLev : GetCountOfUpgrades());
                break;

            case UpgradeType.Ram:
                container.SetProgress(_carIsUpgreadable ? _progressUpgrades.ramActLev : GetCountOfUpgrades());
                break;

            case UpgradeType.Wheels:
                container.SetProgress(_carIsUpgreadable ? _progressUpgrades.wheelsActLev : GetCountOfUpgrades());
                break;
        }
    }

    /// <summary>
    /// Each container's own type, not its slot position, chooses which level and price array are
    /// used.
    /// </summary>
    public void RefreshAllPrices()
    {
        for (int i = 0; i < _view.GetContainers().Count; i++)
        {
            var container = _view.GetContainers()[i].container;
            int level = GetUpgradeLevelByType(container.currentType);
            SetUpgradePrice(container, container.currentType, level);
        }
    }

    public void RefreshAllProgress()
    {
        for (int i = 0; i < _view.GetContainers().Count; i++)
        {
            var container = _view.GetContainers()[i].container;
            int level = GetUpgradeLevelByType(container.currentType);
            SetUpgradeProgress(container, container.currentType, level);
        }
    }

    /// <summary>
    /// Returns -1 for any value outside the five enum members.
    /// </summary>
    private int GetUpgradeLevelByType(UpgradeType type)
    {
        switch (type)
        {
            case UpgradeType.Armor:
                return _progressUpgrades.armorActLev;
            case UpgradeType.Launcher:
                return _progressUpgrades.launcherActLev;
            case UpgradeType.Reloader:
                return _progressUpgrades.rechargerActLev;
            case UpgradeType.Ram:
                return _progressUpgrades.ramActLev;
            case UpgradeType.Wheels:
                return _progressUpgrades.wheelsActLev;
            default:
                return -1;
        }
    }

    /// <summary>
    /// Equal amounts count as enough: 100 currency buys a 100-priced level, leaving 0.
    /// </summary>
    private bool IsEnoughCurrency(int currency, int price)
    {
        return currency - price >= 0;
    }

    /// <summary>
    /// Routes the buy button to the handler for the container's current type; any other value does
    /// nothing.
    /// </summary>
    public void OnButtonUpgradeClick(NewGarageUpgradeContainer container)
    {
        switch (container.currentType)
        {
            case UpgradeType.Armor:
                OnArmorClick(container);
                break;

            case UpgradeType.Launcher:
                OnLauncherClick(container);
                break;

            case UpgradeType.Reloader:
                OnRechargerClick(container);
                break;

            case UpgradeType.Ram:
                OnRamClick(container);
                break;

            case UpgradeType.Wheels:
                OnWheelsClick(container);
                break;
        }
    }

    /// <summary>
    /// Puts the car model back to its bought levels, then closes every description panel.
    /// </summary>
    public void ClearDescriptionsAndPreviews()
    {
        ResetUpgradesPreview();
        HideAllDescriptions();
    }

    /// <summary>
    /// Does nothing until OnUpgradesPanelOpened supplies a car with an upgrader; then sets all five
    /// upgrader parts back to the saved levels, undoing any preview.
    /// </summary>
    public void ResetUpgradesPreview()
    {
        if (_carController == null || _carController.carUpgrader == null)
            return;

        _carController.carUpgrader.SetUpgrade("Armor", _progressUpgrades.armorActLev);
        _carController.carUpgrader.SetUpgrade("Launcher", _progressUpgrades.launcherActLev);
        _carController.carUpgrader.SetUpgrade("Reloader", _progressUpgrades.rechargerActLev);
        _carController.carUpgrader.SetUpgrade("Ram", _progressUpgrades.ramActLev);
        _carController.carUpgrader.SetUpgrade("Wheels", _progressUpgrades.wheelsActLev);
    }

    /// <summary>
    /// Applies a level to one upgrader part by name without saving it; ResetUpgradesPreview undoes
    /// it.
    /// </summary>
    public void ShowUpgradePreview(int progress, string type)
    {
        if (_carController.carUpgrader)
        {
            _carController.carUpgrader.SetUpgrade(type, progress);
        }
    }

    /// <summary>
    /// Activates only the panel whose index equals excludeIndex; the default -1 matches no slot, so
    /// every panel is hidden. The loop runs to _countOfItems, so the view needs at least that many
    /// containers.
    /// </summary>
    public void HideAllDescriptions(int excludeIndex = -1)
    {
        for (int i = 0; i < _countOfItems; i++)
        {
            _view.GetContainers()[i].container.descriptionPanel.SetActive(i == excludeIndex);
        }
    }

    /// <summary>
    /// Toggles this slot's description; closing it leaves the car at its bought levels, while
    /// opening it hides the other panels and previews the next level of the slot's type.
    /// </summary>
    public void OnDescriptionClick(NewGarageUpgradeContainer container, int index)
    {
        Audio.PlayAction(Audio.Action.OnClick);

        _view.ChangeDescription(index, !container.descriptionPanel.activeSelf);

        // The reset runs before either branch, so closing a description also drops its preview.
        ResetUpgradesPreview();
        
        // activeSelf is read after ChangeDescription, so it reflects the new state.
        if (container.descriptionPanel.activeSelf)
        {
            HideAllDescriptions(index);
        }
        else
        {
            return;
        }

        // The preview is skipped only when the level equals the car's upgrade count. Example:
        // Alligator armor at level 2 previews level 3, while at level 5 nothing is previewed.
        switch (container.currentType)
        {
            case UpgradeType.Armor:
                if (_progressUpgrades.armorActLev != GetCountOfUpgrades())
                {
                    ShowUpgradePreview(_progressUpgrades.armorActLev + 1, "Armor");
                }
                break;

            case UpgradeType.Launcher:
                if (_progressUpgrades.launcherActLev != GetCountOfUpgrades())
                {
                    ShowUpgradePreview(_progressUpgrades.launcherActLev + 1, "Launcher");
                }
                break;

            case UpgradeType.Reloader:
                if (_progressUpgrades.rechargerActLev != GetCountOfUpgrades())
                {
                    ShowUpgradePreview(_progressUpgrades.rechargerActLev + 1, "Reloader");
                }
                break;

            case UpgradeType.Ram:
                if (_progressUpgrades.ramActLev != GetCountOfUpgrades())
                {
                    ShowUpgradePreview(_progressUpgrades.ramActLev + 1, "Ram");
                }
                break;

            case UpgradeType.Wheels:
                if (_progressUpgrades.wheelsActLev != GetCountOfUpgrades())
                {
                    ShowUpgradePreview(_progressUpgrades.wheelsActLev + 1, "Wheels");
                }
                break;
        }
    }

}
