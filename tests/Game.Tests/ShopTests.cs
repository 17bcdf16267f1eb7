using System;
using System.Collections.Generic;
using System.Linq;
using CompleteProject;
using Lorvizo.InAppPurchases;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    // Garage, office and fuel shop on the Map scene, built as the scene file holds them.
    public class ShopTests : EngineFixture, IDisposable
    {
        static readonly string[] Cars = { "Alligator", "Anihilator", "Bike", "DarkFury", "UltraRaptor" };

        int notEnoughCoins;
        readonly Action countNotEnough;

        public ShopTests()
        {
            ProgressBase<Progress>.Load();
            countNotEnough = () => notEnoughCoins++;
            InterfaceControllersView.OnNotEnoughtCurrencyAct += countNotEnough;
        }

        public new void Dispose()
        {
            InterfaceControllersView.OnNotEnoughtCurrencyAct -= countNotEnough;
            Entrance.isTestLevel = false;
            Entrance.testCarIndex = -1;
            base.Dispose();
        }

        static GameObject Obj(string name, Transform parent = null)
        {
            var go = new GameObject(name, typeof(RectTransform));
            if (parent != null) go.transform.SetParent(parent, false);
            return go;
        }

        static T Ui<T>(string name, Transform parent) where T : Component
        {
            return Obj(name, parent).AddComponent<T>();
        }

        static void Click(Button button)
        {
            button.onClick.Invoke();
        }

        // A tap as the player makes it: an inactive or non-interactable button ignores it.
        static void Tap(Button button)
        {
            button.OnPointerClick(new PointerEventData(null) { button = PointerEventData.InputButton.Left });
        }

        static void Set(object target, params (string field, object value)[] fields)
        {
            foreach (var f in fields) EngineLoop.SetField(target, f.field, f.value);
        }

        // Resources/Car_N: a car with a body, a wheel and its driver, the garage preview of car N.
        static void CarPrefabs()
        {
            for (int n = 0; n < Cars.Length; n++)
            {
                var car = new GameObject("Car_" + n, typeof(Rigidbody2D), typeof(CarController));
                new GameObject("Wheel", typeof(Rigidbody2D), typeof(CircleCollider2D)).transform.SetParent(car.transform, false);
                new GameObject("Bob", typeof(PlayerController)).transform.SetParent(car.transform, false);
                EngineLoop.RegisterResource("Car_" + n, car);
            }
        }

        NewGarageCarContainer CarSlot(Transform parent, int i)
        {
            var slot = Ui<NewGarageCarContainer>("CarSlot" + i, parent);
            var t = slot.transform;
            slot.descriptionPanel = Obj("Description", t);
            slot.descriptionPanel.SetActive(false);
            slot._coinGameObject = Obj("Coin", t);
            slot.boughtPanel = Obj("Bought", t);
            slot._buttonUpgrade = Ui<Button>("Upgrade", t);
            slot._buttonBuy = Ui<Button>("Buy", t);
            slot._buttonBuyDisabled = Ui<Button>("BuyDisabled", t);
            slot._buttonUse = Ui<Button>("Use", t);
            slot._buttonInfo = Ui<Button>("Info", t);
            slot._buttonComingSoon = Ui<Button>("ComingSoon", t);
            slot._textPrice = Ui<Text>("Price", slot._buttonBuy.transform);
            slot.types = Cars.Select(c => new NewGarageCarContainer.ItemType { name = c, items = new[] { Obj(c, t) } }).ToArray();
            Set(slot, ("_upgradeAnimation", Ui<Animation>("UpgradeAnim", t)));
            return slot;
        }

        NewGarageUpgradeContainer UpgradeSlot(Transform parent, int i)
        {
            var slot = Ui<NewGarageUpgradeContainer>("UpgradeSlot" + i, parent);
            var t = slot.transform;
            slot.descriptionPanel = Obj("Description", t);
            slot._coinGameObject = Obj("Coin", t);
            slot._buttonUpgrade = Ui<Button>("Upgrade", t);
            slot._buttonInfo = Ui<Button>("Info", t);
            slot._textPrice = Ui<Text>("Price", slot._buttonUpgrade.transform);
            slot._goldStarsList = Enumerable.Range(0, 5).Select(s => Obj("Star" + s, t)).ToArray();
            Set(slot, ("_upgradeAnimation", Ui<Animation>("UpgradeAnim", t)));
            return slot;
        }

        NewGarageView garage;
        NewGarageCarsView carsView;
        NewGarageUpgradesView upgradesView;
        Button buttonCars;

        // The Map scene's garage page: its view and model, the cars and upgrades panels with their
        // five slots each, and the spawn point the preview car stands on.
        void GaragePage()
        {
            CarPrefabs();
            new GameObject("InterfaceControllers", typeof(InterfaceControllersModel));
            new GameObject("CarSpawnPoint");

            var page = Obj("Garage");
            page.SetActive(false);
            new GameObject("CarsModel", typeof(NewGarageCarsModel)).transform.SetParent(page.transform);
            new GameObject("UpgradesModel", typeof(NewGarageUpgradesModel)).transform.SetParent(page.transform);

            var carsPanel = Obj("CarsPanel", page.transform);
            carsView = carsPanel.AddComponent<NewGarageCarsView>();
            Set(carsView, ("_carsPanel", Obj("Cars", carsPanel.transform)),
                ("_buttonLeftScroll", Ui<Button>("Left", carsPanel.transform)),
                ("_buttonRightScroll", Ui<Button>("Right", carsPanel.transform)),
                ("_containers", Enumerable.Range(0, 5).Select(i => CarSlot(carsPanel.transform, i)).ToList()));

            var upgradesPanel = Obj("UpgradesPanel", page.transform);
            upgradesView = upgradesPanel.AddComponent<NewGarageUpgradesView>();
            var types = (NewGarageUpgradesModel.UpgradeType[])Enum.GetValues(typeof(NewGarageUpgradesModel.UpgradeType));
            Set(upgradesView, ("_upgradesPanel", Obj("Upgrades", upgradesPanel.transform)),
                ("_buttonLeftScroll", Ui<Button>("Left", upgradesPanel.transform)),
                ("_buttonRightScroll", Ui<Button>("Right", upgradesPanel.transform)),
                ("_containers", types.Select((type, i) => new NewGarageUpgradesView.UpgradeItem { type = type, container = UpgradeSlot(upgradesPanel.transform, i) }).ToList()));

            page.AddComponent<NewGarageModel>();
            garage = page.AddComponent<NewGarageView>();
            buttonCars = Ui<Button>("ButtonCars", page.transform);
            Set(garage, ("_buttonUpgrades", Ui<Button>("ButtonUpgrades", page.transform)), ("_buttonCars", buttonCars),
                ("_imageButtonUpgrades", Ui<Image>("ImageUpgrades", page.transform)), ("_imageButtonCars", Ui<Image>("ImageCars", page.transform)),
                ("_carsPanelObject", carsPanel), ("_upgradesPanelObject", upgradesPanel),
                ("_upgradesView", upgradesView), ("_carsView", carsView),
                ("_upgradesPanelAnimation", page.AddComponent<Animation>()));
            page.SetActive(true);
            EngineLoop.Run(0.1f);
            Assert.Empty(EngineLoop.Errors);
        }

        NewGarageCarContainer SlotOf(string car)
        {
            return carsView.GetContainers().First(c => c.itemName == car);
        }

        [Fact]
        public void J20_ChooseACarAndBuyOneWithCoins()
        {
            GaragePage();
            Progress.game.currency = 6000;
            Click(buttonCars);
            Assert.True(carsView.IsOpened());

            Click(SlotOf("Anihilator")._buttonBuy);

            Assert.Equal(1000, Progress.game.currency);
            Assert.Equal("Anihilator", Progress.game.activeBobCar);
            Assert.True(carsView.GetCurrentCar("Anihilator").activeSelf);
            Assert.False(carsView.GetCurrentCar("Alligator").activeSelf);

            Click(SlotOf("Alligator")._buttonUse);
            Assert.Equal("Alligator", Progress.game.activeBobCar);
            Assert.True(carsView.GetCurrentCar("Alligator").activeSelf);

            ProgressBase<Progress>.Save();
            ProgressBase<Progress>.Load();
            Assert.True(Progress.game.carsBought["Anihilator"]);
            Assert.Equal(1000, Progress.game.currency);
        }

        [Fact]
        public void CarRules_TooFewCoinsOpensTheShopPath_PremiumCarStaysLockedWhileBillingIsUnpaid()
        {
            GaragePage();
            Progress.game.currency = 4999;
            Click(SlotOf("Anihilator")._buttonBuy);
            Assert.Equal(4999, Progress.game.currency);
            Assert.False(Progress.game.carsBought["Anihilator"]);
            Assert.Equal(1, notEnoughCoins);

            // After its test drive a premium car's buy button goes to the store.
            Progress.game.testDriveFury = true;
            Click(carsView.GetComponentsInChildren<Button>(true).First(b => b.name == "Right"));
            Purchaser.Attempts.Clear();
            Click(SlotOf("DarkFury")._buttonBuy);
            Assert.Equal(new[] { Purchaser.darkfury }, Purchaser.Attempts);
            Assert.False(Progress.game.carsBought["DarkFury"]);
            Assert.Equal("Alligator", Progress.game.activeBobCar);

            try
            {
                Purchaser.TestStorePays = true;
                Click(SlotOf("DarkFury")._buttonBuy);
                Assert.True(Progress.game.carsBought["DarkFury"]);
                Assert.Equal("DarkFury", Progress.game.activeBobCar);
            }
            finally { Purchaser.TestStorePays = false; }
        }

        [Fact]
        public void J21_BuyACarUpgrade()
        {
            Progress.achievements.CurrentAchName2 = AchievementsNew_Config.instance.Achievs[4].Name;
            GaragePage();
            Progress.game.currency = 1000;
            var armor = Upgrade(NewGarageUpgradesModel.UpgradeType.Armor);
            Assert.True(upgradesView.IsOpened());
            Assert.Equal("300", armor._textPrice.text);

            Click(armor._buttonUpgrade);

            Assert.Equal(700, Progress.game.currency);
            Assert.Equal(1, Progress.cars[0].armorActLev);
            Assert.Equal("600", armor._textPrice.text);
            Assert.Equal(new[] { true, false, false, false, false }, armor._goldStarsList.Select(star => star.activeSelf));
            Assert.Equal(1f, Progress.achievements.CounterAch2);
            Assert.Equal(1f, Progress.achievements.Mechanic.counter);

            ProgressBase<Progress>.Save();
            ProgressBase<Progress>.Load();
            Assert.Equal(1, Progress.cars[0].armorActLev);
            Assert.Equal(700, Progress.game.currency);
        }

        NewGarageUpgradeContainer Upgrade(NewGarageUpgradesModel.UpgradeType type)
        {
            return upgradesView.GetContainers().Select(u => u.container).First(c => c.currentType == type);
        }

        [Fact]
        public void UpgradeRules_TooFewCoinsOrLastLevelBuysNothing()
        {
            Progress.cars[0].ramActLev = 4;
            GaragePage();
            Progress.game.currency = 1000;
            var wheels = Upgrade(NewGarageUpgradesModel.UpgradeType.Wheels);
            var ram = Upgrade(NewGarageUpgradesModel.UpgradeType.Ram);

            Progress.game.currency = 249;
            Click(wheels._buttonUpgrade);
            Assert.Equal(249, Progress.game.currency);
            Assert.Equal(0, Progress.cars[0].wheelsActLev);
            Assert.Equal(1, notEnoughCoins);

            Progress.game.currency = 5000;
            Tap(ram._buttonUpgrade);
            Assert.Equal(1800, Progress.game.currency);
            Assert.Equal(5, Progress.cars[0].ramActLev);
            Assert.Equal("MAX", ram._textPrice.text);
            Assert.False(ram._buttonUpgrade.interactable);

            Tap(ram._buttonUpgrade);
            Assert.Equal(1800, Progress.game.currency);
            Assert.Equal(5, Progress.cars[0].ramActLev);
        }

        [Fact]
        public void J22_TestDriveAPremiumCar()
        {
            GaragePage();
            Click(SlotOf("Bike")._buttonBuy);
            EngineLoop.Step();

            Assert.Equal("Trip", EngineLoop.LoadedScenes.Last());
            Assert.True(Progress.game.testDrivebike);
            var race = new GameObject("RaceLogic");
            race.SetActive(false);
            Assert.Equal(2, race.AddComponent<RaceLogic>().GetCarNumberByName());

            ProgressBase<Progress>.Load();
            Assert.True(Progress.game.testDrivebike);
            Assert.False(Progress.game.carsBought["Bike"]);
            Assert.Equal("Alligator", Progress.game.activeBobCar);
        }
    }
}
