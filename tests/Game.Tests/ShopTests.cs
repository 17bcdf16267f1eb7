/*
 * Drives the garage, office and fuel shop through button clicks and taps, then checks coins, keys,
 * fuel, saved progress and which objects are shown. Each page builder makes its objects in code,
 * fills private fields by name with EngineLoop.SetField and activates the page. It then runs the
 * engine loop briefly and requires that no errors were logged, after which the tests press buttons
 * and read the static Progress data. The constructor loads progress and counts every
 * not-enough-currency event, so a test can see that a purchase was refused for lack of coins.
 * Dispose removes that handler and resets the static Entrance test-drive fields.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CompleteProject;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    // Garage, office and fuel shop on the Map scene, built as the scene file holds them.
    public class ShopTests : EngineFixture, IDisposable
    {
        /// <summary>
        /// The index of a name here is the N of its Resources/Car_N preview. J22 relies on this
        /// order, because RaceLogic numbers the Bike as 2.
        /// </summary>
        static readonly string[] Cars = { "Alligator", "Anihilator", "Bike", "DarkFury", "UltraRaptor" };

        /// <summary>
        /// The constructor's handler increments this counter. Each test has its own instance, so
        /// every test starts the count at 0.
        /// </summary>
        int notEnoughCoins;
        /// <summary>
        /// The delegate is kept in a field so that Dispose removes this exact instance. A second
        /// lambda with the same body would not match for -=, and the handler would stay on the
        /// static event.
        /// </summary>
        readonly Action countNotEnough;

        public ShopTests()
        {
            ProgressBase<Progress>.Load();
            countNotEnough = () => notEnoughCoins++;
            // The event is static, so the subscription outlives this instance until Dispose
            // removes it.
            InterfaceControllersView.OnNotEnoughtCurrencyAct += countNotEnough;
        }

        /// <summary>
        /// The class lists IDisposable itself, so this method hides the base Dispose and is the one
        /// called at teardown. It unsubscribes and clears the static test-drive fields before the
        /// base teardown runs.
        /// </summary>
        public new void Dispose()
        {
            InterfaceControllersView.OnNotEnoughtCurrencyAct -= countNotEnough;
            // The test-drive statics go back to false and -1, so a test drive in one test does not
            // change how the next one starts.
            Entrance.isTestLevel = false;
            Entrance.testCarIndex = -1;
            base.Dispose();
        }

        static GameObject Obj(string name, Transform parent = null)
        {
            // Every node carries a RectTransform, as UI objects in a scene do. SetParent with
            // worldPositionStays false keeps its local layout.
            var go = new GameObject(name, typeof(RectTransform));
            if (parent != null) go.transform.SetParent(parent, false);
            return go;
        }

        static T Ui<T>(string name, Transform parent) where T : Component
        {
            // Puts a single component T on a new named child, for buttons, texts and images that
            // the views reference.
            return Obj(name, parent).AddComponent<T>();
        }

        static void Click(Button button)
        {
            // Invokes the listeners directly, even when the button is hidden or not interactable.
            // Tests use it where those checks are not the point.
            button.onClick.Invoke();
        }

        // A tap as the player makes it: an inactive or non-interactable button ignores it.
        static void Tap(Button button)
        {
            // Button.OnPointerClick also ignores any button other than Left, which is why the
            // event data sets it.
            button.OnPointerClick(new PointerEventData(null) { button = PointerEventData.InputButton.Left });
        }

        static void Set(object target, params (string field, object value)[] fields)
        {
            // Writes fields by name, including private serialized ones that a scene file would
            // normally fill in.
            foreach (var f in fields) EngineLoop.SetField(target, f.field, f.value);
        }

        // Resources/Car_N: a car with a body, a wheel and its driver, the garage preview of car N.
        static void CarPrefabs()
        {
            // One prefab is registered per entry in Cars, under "Car_" + n, so a resource load of
            // that name returns it.
            for (int n = 0; n < Cars.Length; n++)
            {
                var car = new GameObject("Car_" + n, typeof(Rigidbody2D), typeof(CarController));
                new GameObject("Wheel", typeof(Rigidbody2D), typeof(CircleCollider2D)).transform.SetParent(car.transform, false);
                new GameObject("Bob", typeof(PlayerController)).transform.SetParent(car.transform, false);
                EngineLoop.RegisterResource("Car_" + n, car);
            }
        }

        /// <summary>
        /// Builds one garage car slot. It holds a preview object for every car in types, so the
        /// view can show whichever car it assigns to the slot. The description panel starts hidden,
        /// and the price text sits under the Buy button.
        /// </summary>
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
            // The upgrade animation is private, so it is set by name rather than assigned.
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
            // Five stars, one per upgrade level. J21 shows the first star lit at level 1, and
            // level 5 is the last, shown as "MAX".
            slot._goldStarsList = Enumerable.Range(0, 5).Select(s => Obj("Star" + s, t)).ToArray();
            Set(slot, ("_upgradeAnimation", Ui<Animation>("UpgradeAnim", t)));
            return slot;
        }

        /// <summary>
        /// The garage, its two panels and the Cars tab button are set by GaragePage, and the tests
        /// read them.
        /// </summary>
        NewGarageView garage;
        NewGarageCarsView carsView;
        NewGarageUpgradesView upgradesView;
        Button buttonCars;

        // The Map scene's garage page: its view and model, the cars and upgrades panels with their
        // five slots each, and the spawn point the preview car stands on.
        void GaragePage()
        {
            // Car prefabs and the scene objects are created before the page is activated, so they
            // exist by the time the views start.
            CarPrefabs();
            new GameObject("InterfaceControllers", typeof(InterfaceControllersModel));
            new GameObject("CarSpawnPoint");

            var page = Obj("Garage");
            // The page stays inactive while its fields are set, so every reference is in place
            // before Awake and OnEnable run.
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
            // The view gets one upgrade slot per UpgradeType value, in enum order, so the number
            // of slots follows the enum.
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
            // This activation is when the views start, with every field already filled.
            page.SetActive(true);
            // A tenth of a second of frames lets Start and early coroutines finish before the
            // error log is checked.
            EngineLoop.Run(0.1f);
            Assert.Empty(EngineLoop.Errors);
        }

        /// <summary>
        /// Finds the slot whose itemName is the given car. First throws if no slot holds that car,
        /// which fails the test.
        /// </summary>
        NewGarageCarContainer SlotOf(string car)
        {
            return carsView.GetContainers().First(c => c.itemName == car);
        }

        /// <summary>
        /// Anihilator costs 5000 coins: 6000 - 5000 leaves 1000. Buying also makes it the active
        /// car. Use then switches back, and a Save and Load round trip keeps both the purchase and
        /// the balance.
        /// </summary>
        [Fact]
        public void J20_ChooseACarAndBuyOneWithCoins()
        {
            GaragePage();
            Progress.game.currency = 6000;
            // The Cars tab is clicked so the cars panel is the one open before the slot buttons
            // are used.
            Click(buttonCars);
            Assert.True(carsView.IsOpened());

            Click(SlotOf("Anihilator")._buttonBuy);

            Assert.Equal(1000, Progress.game.currency);
            Assert.Equal("Anihilator", Progress.game.activeBobCar);
            // The preview shows only the active car, so Alligator's model is hidden once
            // Anihilator is bought.
            Assert.True(carsView.GetCurrentCar("Anihilator").activeSelf);
            Assert.False(carsView.GetCurrentCar("Alligator").activeSelf);

            Click(SlotOf("Alligator")._buttonUse);
            Assert.Equal("Alligator", Progress.game.activeBobCar);
            Assert.True(carsView.GetCurrentCar("Alligator").activeSelf);

            // Saving and reloading checks the stored values, not just the ones in memory.
            ProgressBase<Progress>.Save();
            ProgressBase<Progress>.Load();
            Assert.True(Progress.game.carsBought["Anihilator"]);
            Assert.Equal(1000, Progress.game.currency);
        }

        /// <summary>
        /// Covers three cases: 4999 coins against the 5000 price, a premium car bought through the
        /// store while unpaid, and the same car once the store pays.
        /// </summary>
        [Fact]
        public void CarRules_TooFewCoinsOpensTheShopPath_PremiumCarStaysLockedWhileBillingIsUnpaid()
        {
            GaragePage();
            Progress.game.currency = 4999;
            Click(SlotOf("Anihilator")._buttonBuy);
            // 4999 is one coin short of 5000, so nothing is taken or bought, and the refusal
            // raises the event exactly once.
            Assert.Equal(4999, Progress.game.currency);
            Assert.False(Progress.game.carsBought["Anihilator"]);
            Assert.Equal(1, notEnoughCoins);

            // After its test drive a premium car's buy button goes to the store.
            Progress.game.testDriveFury = true;
            // The attempt log is cleared so that the assert sees only this click's store request.
            Purchaser.Attempts.Clear();
            Click(SlotOf("DarkFury")._buttonBuy);
            // Exactly one store purchase is started, for the darkfury product. Without payment the
            // car stays unbought and Alligator remains active.
            Assert.Equal(new[] { Purchaser.darkfury }, Purchaser.Attempts);
            Assert.False(Progress.game.carsBought["DarkFury"]);
            Assert.Equal("Alligator", Progress.game.activeBobCar);

            // The static paying flag is reset in finally, so a failed assert cannot leave the
            // store paying in later tests.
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
            // Achievement slot 2 is set to Achievs[4] before the page is built. The armor upgrade
            // then counts toward it, and CounterAch2 reaches 1.
            Progress.achievements.CurrentAchName2 = AchievementsNew_Config.instance.Achievs[4].Name;
            GaragePage();
            Progress.game.currency = 1000;
            // Progress.cars[0] is read as the active car's upgrades, since Alligator is the active
            // car in these tests.
            var armor = Upgrade(NewGarageUpgradesModel.UpgradeType.Armor);
            Assert.True(upgradesView.IsOpened());
            // At level 0 armor costs 300. After buying it costs 600, and 1000 - 300 leaves 700
            // coins.
            Assert.Equal("300", armor._textPrice.text);

            Click(armor._buttonUpgrade);

            Assert.Equal(700, Progress.game.currency);
            Assert.Equal(1, Progress.cars[0].armorActLev);
            Assert.Equal("600", armor._textPrice.text);
            // Level 1 lights only the first of the five stars.
            Assert.Equal(new[] { true, false, false, false, false }, armor._goldStarsList.Select(star => star.activeSelf));
            Assert.Equal(1f, Progress.achievements.CounterAch2);
            Assert.Equal(1f, Progress.achievements.Mechanic.counter);

            ProgressBase<Progress>.Save();
            // Reloading shows that the level and the balance were saved.
            ProgressBase<Progress>.Load();
            Assert.Equal(1, Progress.cars[0].armorActLev);
            Assert.Equal(700, Progress.game.currency);
        }

        NewGarageUpgradeContainer Upgrade(NewGarageUpgradesModel.UpgradeType type)
        {
            // Matches on the container's currentType rather than its place in the list.
            return upgradesView.GetContainers().Select(u => u.container).First(c => c.currentType == type);
        }

        [Fact]
        public void UpgradeRules_TooFewCoinsOrLastLevelBuysNothing()
        {
            // Ram is set to level 4 before the page is built, so the slot starts one level below
            // the last.
            Progress.cars[0].ramActLev = 4;
            GaragePage();
            var wheels = Upgrade(NewGarageUpgradesModel.UpgradeType.Wheels);
            var ram = Upgrade(NewGarageUpgradesModel.UpgradeType.Ram);

            // 249 coins is not enough for the first wheels level. Nothing is bought, and the event
            // fires once.
            Progress.game.currency = 249;
            Click(wheels._buttonUpgrade);
            Assert.Equal(249, Progress.game.currency);
            Assert.Equal(0, Progress.cars[0].wheelsActLev);
            Assert.Equal(1, notEnoughCoins);

            Progress.game.currency = 5000;
            // Tap is used instead of Click because the second press must respect interactable.
            Tap(ram._buttonUpgrade);
            // The last ram level costs 3200: 5000 - 3200 leaves 1800. Level 5 is the maximum, so
            // the price reads "MAX" and the button turns non-interactable.
            Assert.Equal(1800, Progress.game.currency);
            Assert.Equal(5, Progress.cars[0].ramActLev);
            Assert.Equal("MAX", ram._textPrice.text);
            Assert.False(ram._buttonUpgrade.interactable);

            // The tap on the non-interactable button is ignored, so the coins and the level stay
            // as they were.
            Tap(ram._buttonUpgrade);
            Assert.Equal(1800, Progress.game.currency);
            Assert.Equal(5, Progress.cars[0].ramActLev);
        }

        /// <summary>
        /// Before a test drive, the Bike's Buy button starts a test drive instead of a purchase.
        /// </summary>
        [Fact]
        public void J22_TestDriveAPremiumCar()
        {
            GaragePage();
            Click(SlotOf("Bike")._buttonBuy);
            // One step lets the scene load go through, after which Trip is the last scene loaded.
            EngineLoop.Step();

            Assert.Equal("Trip", EngineLoop.LoadedScenes.Last());
            Assert.True(Progress.game.testDrivebike);
            var race = new GameObject("RaceLogic");
            // RaceLogic is added to an inactive object, so its Awake does not run before
            // GetCarNumberByName is called.
            race.SetActive(false);
            // The race picks car 2, the Bike's index in Cars.
            Assert.Equal(2, race.AddComponent<RaceLogic>().GetCarNumberByName());

            // After a reload the test-drive flag is still set, so it was saved. The Bike stays
            // unbought, and Alligator stays active.
            ProgressBase<Progress>.Load();
            Assert.True(Progress.game.testDrivebike);
            Assert.False(Progress.game.carsBought["Bike"]);
            Assert.Equal("Alligator", Progress.game.activeBobCar);
        }

        [Fact]
        public void J22_AfterScrollingTheTestDriveRacesTheCarWhoseInfoWasTapped()
        {
            // The test-drive button comes from the map menu that MapTests builds.
            var testDrive = MapTests.BuildMenu().view.transform.Find("_buttonRaceTest").GetComponent<Button>();
            testDrive.gameObject.AddComponent<Animation>();
            GaragePage();
            Click(buttonCars);
            // One scroll right brings DarkFury onto a slot. Tapping its Info selects it, so the
            // test drive races DarkFury and not the Bike.
            Click(carsView.transform.Find("Right").GetComponent<Button>());
            Click(SlotOf("DarkFury")._buttonInfo);
            // Tap respects the button's active and interactable state, as a real press would.
            Tap(testDrive);

            Assert.Equal("Trip", EngineLoop.LoadedScenes.Last());
            Assert.True(Progress.game.testDriveFury);
            Assert.False(Progress.game.testDrivebike);
        }

        /// <summary>
        /// The order of both arrays is the order used for the shop character's guns, suit skins and
        /// thought clouds.
        /// </summary>
        static readonly string[] Guns = { "Rambow", "Blaster", "Shotgun", "Scuzi", "MP3", "Oneshot", "Peacesmacker" };
        static readonly string[] Suits = { "GIJoe", "Afro", "BoyScout", "Tank", "UltraForce", "Rasta", "Punk", "Amigo" };

        OfficeGunsView gunsView;
        Button buttonSuits, buttonGuns, suitNext, suitBuy, suitEquip;
        Text suitPrice;
        Dictionary<string, GameObject> bobGuns, bobSuits;

        /// <summary>
        /// Builds one gun slot with a preview object for every gun and no stars. The Buy, Equip and
        /// Unequip buttons and the bought and equipped panels are private fields, so they are set
        /// by name.
        /// </summary>
        OfficeGunContainer GunSlot(Transform parent, int i)
        {
            var slot = Ui<OfficeGunContainer>("GunSlot" + i, parent);
            var t = slot.transform;
            slot.descriptionPanel = Obj("Description", t);
            slot._goldStarsList = new GameObject[0];
            slot.types = Guns.Select(g => new OfficeGunContainer.ItemType { name = g, items = new[] { Obj(g, t) } }).ToArray();
            var buy = Ui<Button>("Buy", t);
            Set(slot, ("_buttonBuy", buy), ("_buttonEquip", Ui<Button>("Equip", t)), ("_buttonUnequip", Ui<Button>("Unequip", t)),
                ("_buttonInfo", Ui<Button>("Info", t)), ("_textPrice", Ui<Text>("Price", buy.transform)),
                ("_coinGameObject", Obj("Coin", t)), ("_coinBuyGameObject", Obj("CoinBuy", t)),
                ("_boughtGunPanel", Obj("Bought", t)), ("_equipedGunPanel", Obj("Equiped", t)),
                ("_upgradeAnimation", Ui<Animation>("UpgradeAnim", t)));
            return slot;
        }

        static Button SlotButton(OfficeGunContainer slot, string name)
        {
            // Searches inactive children as well, because Buy, Equip and Unequip are shown one at
            // a time. The button is matched by its name.
            return slot.GetComponentsInChildren<Button>(true).First(b => b.name == name);
        }

        OfficeGunContainer GunSlotOf(string gun)
        {
            // Finds the slot currently showing the gun: the one whose preview object for that gun
            // is active. A slot's types list always contains every gun, so matching the name alone
            // would not pick the right slot.
            return gunsView.GetContainers().First(c => c.types.First(t => t.name == gun).items[0].activeSelf);
        }

        // The Map scene's office page: its view and model, the guns panel with five slots, the suits
        // panel, and Bob in the shop with his guns, suit skins and thought cloud.
        void OfficePage()
        {
            new GameObject("InterfaceControllers", typeof(InterfaceControllersModel));
            var page = Obj("Office");
            page.SetActive(false);
            new GameObject("GunsModel", typeof(OfficeGunsModel)).transform.SetParent(page.transform);
            new GameObject("SuitsModel", typeof(OfficeSuitsModel)).transform.SetParent(page.transform);

            var bob = Obj("Bob", page.transform);
            var skiner = bob.AddComponent<Car2DAnimatorSkiner>();
            // Maps each gun name to the object the skiner toggles, so tests can see which gun the
            // shop character holds.
            bobGuns = Guns.ToDictionary(g => g, g => Obj(g, bob.transform));
            skiner.gunsSets = Guns.Select(g => new Car2DAnimatorSkiner.SuitSet { name = g, gameObjects = new[] { bobGuns[g] } }).ToArray();
            var shopSkiner = bob.AddComponent<PlayerShopSkiner>();
            shopSkiner.disabledSkin = Ui<PlayerSuitSkin>("NoSuit", bob.transform);
            // The silhouette is the skin used when no suit is shown.
            shopSkiner.disabledSkin.skins = new[] { Obj("Silhouette", bob.transform) };
            shopSkiner._playerSkins = bob.AddComponent<PlayerSkinsContainer>();
            // Each suit name maps to an object with its own PlayerSuitSkin. Tests read which suit
            // is active through these objects.
            bobSuits = Suits.ToDictionary(name => name, name => Obj(name, bob.transform));
            shopSkiner._playerSkins.playerSkins = Suits.Select(name => new PlayerSkinsContainer.PlayerSkin { name = name, skin = bobSuits[name].AddComponent<PlayerSuitSkin>() }).ToList();
            var thoughts = Obj("Thoughts", bob.transform).AddComponent<OfficeBobThoughts>();
            Set(thoughts, ("_animation", thoughts.gameObject.AddComponent<Animation>()));
            // One thought cloud per suit.
            thoughts.types = Suits.Select(name => new OfficeBobThoughts.OfficeBobSuitThought { type = name, cloud = Obj("Cloud" + name, thoughts.transform) }).ToList();

            var gunsPanel = Obj("GunsPanel", page.transform);
            gunsView = gunsPanel.AddComponent<OfficeGunsView>();
            Set(gunsView, ("_gunsPanel", Obj("Guns", gunsPanel.transform)), ("_bobSkiner", skiner),
                ("_buttonNext", Ui<Button>("Next", gunsPanel.transform)), ("_buttonPrevious", Ui<Button>("Previous", gunsPanel.transform)),
                ("_containers", Enumerable.Range(0, 5).Select(i => GunSlot(gunsPanel.transform, i)).ToList()));

            var suitsPanel = Obj("SuitsPanel", page.transform);
            var suitsView = suitsPanel.AddComponent<OfficeSuitsView>();
            suitNext = Ui<Button>("Next", suitsPanel.transform);
            suitBuy = Ui<Button>("Buy", suitsPanel.transform);
            suitEquip = Ui<Button>("Equip", suitsPanel.transform);
            suitPrice = Ui<Text>("Price", suitBuy.transform);
            Set(suitsView, ("_suitsPanel", Obj("Suits", suitsPanel.transform)), ("_buttonNext", suitNext),
                ("_buttonPrevious", Ui<Button>("Previous", suitsPanel.transform)), ("_buttonBuy", suitBuy), ("_buttonEquip", suitEquip),
                ("_equipedPanel", Obj("Equiped", suitsPanel.transform)), ("_textPrice", suitPrice),
                ("_coinGameObject", Obj("Coin", suitsPanel.transform)), ("_playerSkiner", shopSkiner), ("_bobThoughts", thoughts));

            var tutorial = Obj("Tutorial", page.transform).AddComponent<TutorialMarket>();
            tutorial.bobAnim = Ui<Animation>("TutorialBob", tutorial.transform);
            tutorial.bobOfficeAnim = Ui<Animation>("TutorialOfficeBob", tutorial.transform);

            page.AddComponent<OfficeModel>();
            var office = page.AddComponent<OfficeView>();
            buttonSuits = Ui<Button>("ButtonSuits", page.transform);
            buttonGuns = Ui<Button>("ButtonGuns", page.transform);
            office.tutorial = tutorial;
            Set(office, ("_buttonSuits", buttonSuits), ("_buttonGuns", buttonGuns),
                ("_imageButtonSuits", Ui<Image>("ImageSuits", page.transform)), ("_imageButtonGuns", Ui<Image>("ImageGuns", page.transform)),
                ("_suitsPanelObject", suitsPanel), ("_gunsPanelObject", gunsPanel), ("_suitsView", suitsView), ("_gunsView", gunsView));
            // All fields are filled, so activation starts the office views with complete
            // references.
            page.SetActive(true);
            EngineLoop.Run(0.1f);
            Assert.Empty(EngineLoop.Errors);
        }

        /// <summary>
        /// Rambow costs 500 coins: 2000 - 500 leaves 1500. Buying it also equips it.
        /// </summary>
        [Fact]
        public void J23_BuyEquipAndUnequipAGun_BrowseAndBuySuits()
        {
            OfficePage();
            Progress.game.currency = 2000;
            Progress.game.silverKeys = 5;
            Assert.True(gunsView.IsOpened());

            var rambow = GunSlotOf("Rambow");
            Click(SlotButton(rambow, "Buy"));
            Assert.Equal(1500, Progress.game.currency);
            Assert.True(Progress.Player.boughtGuns["Rambow"]);
            Assert.Equal("Rambow", Progress.Player.activeBobGun);
            Assert.True(bobGuns["Rambow"].activeSelf);

            Click(SlotButton(rambow, "Unequip"));
            // Unequipping falls back to the shop's starting gun and sets activeGun to -1.
            // Equipping again restores Rambow as gun 0.
            Assert.Equal(ShopManager.instance.startingGun, Progress.Player.activeBobGun);
            Assert.Equal(-1, Progress.Player.activeGun);
            Assert.False(bobGuns["Rambow"].activeSelf);
            Click(SlotButton(rambow, "Equip"));
            Assert.Equal("Rambow", Progress.Player.activeBobGun);
            Assert.Equal(0, Progress.Player.activeGun);

            // Oneshot opens for five silver keys; it is on screen after one scroll.
            Click(gunsView.GetComponentsInChildren<Button>(true).First(b => b.name == "Next"));
            Click(SlotButton(GunSlotOf("Oneshot"), "Buy"));
            // Oneshot takes all five silver keys and no coins.
            Assert.Equal(0, Progress.game.silverKeys);
            Assert.Equal(1500, Progress.game.currency);
            Assert.True(Progress.Player.boughtGuns["Oneshot"]);

            Click(buttonSuits);
            // GIJoe shows first and has no Buy button.
            Assert.False(suitBuy.gameObject.activeSelf);
            Assert.True(bobSuits["GIJoe"].activeSelf);
            Click(suitNext);
            // Afro costs 1500, which takes the balance from 1500 to 0. Buying also equips it, and
            // activeSuit reads 2.
            Assert.Equal("1500", suitPrice.text);
            Assert.True(bobSuits["Afro"].activeSelf);
            Click(suitBuy);
            Assert.Equal(0, Progress.game.currency);
            Assert.True(Progress.Player.boughtSuits["Afro"]);
            Assert.Equal("Afro", Progress.Player.activeBobSuit);
            Assert.Equal(2, Progress.Player.activeSuit);

            // Back on the guns, Bob in the shop wears the active suit and gun.
            Click(buttonGuns);
            Assert.True(bobSuits["Afro"].activeSelf);
            Assert.False(bobSuits["GIJoe"].activeSelf);
            Assert.True(bobGuns["Oneshot"].activeSelf);
            // Only one gun object is shown: the last one bought, Oneshot.
            Assert.Equal(new[] { "Oneshot" }, Guns.Where(g => bobGuns[g].activeSelf));
        }

        /// <summary>
        /// Covers coin purchases refused for the gun and the suit, then a suit bought with golden
        /// keys.
        /// </summary>
        [Fact]
        public void OfficeRules_TooFewCoinsBuysNothing_KeysOpenASuit()
        {
            OfficePage();
            Progress.game.currency = 499;
            // 499 coins is one short of Rambow's 500.
            Click(SlotButton(GunSlotOf("Rambow"), "Buy"));
            Assert.False(Progress.Player.boughtGuns["Rambow"]);

            Click(buttonSuits);
            Click(suitNext);
            Click(suitBuy);
            Assert.False(Progress.Player.boughtSuits["Afro"]);
            Assert.Equal(499, Progress.game.currency);
            // Two refusals, one for the gun and one for Afro, raise the event twice.
            Assert.Equal(2, notEnoughCoins);

            // Rasta opens for three golden keys.
            Progress.game.goldenKeys = 3;
            // Four Next clicks from Afro step through BoyScout, Tank and UltraForce to Rasta.
            for (int i = 0; i < 4; i++) Click(suitNext);
            // A suit paid for with keys shows "UNLOCK" instead of a coin price.
            Assert.Equal("UNLOCK", suitPrice.text);
            Click(suitBuy);
            // All three golden keys are spent, the coins are untouched, and Rasta is equipped.
            Assert.Equal(0, Progress.game.goldenKeys);
            Assert.Equal(499, Progress.game.currency);
            Assert.Equal("Rasta", Progress.Player.activeBobSuit);
            Assert.True(bobSuits["Rasta"].activeSelf);
        }

        InterfaceControllersModel controllers;
        List<Button> coinPacks, fuelPacks;
        List<Text> coinPrices;
        Button fuelForVideo, fuelPage, coinsPage;
        GameObject coinsContent, fuelContent, videoBlocked;

        static List<T> Many<T>(string name, Transform parent, int count) where T : Component
        {
            // Creates count components named name0 to name(count-1) under the parent.
            return Enumerable.Range(0, count).Select(i => Ui<T>(name + i, parent)).ToList();
        }

        // The map's menu controller, and the fuel shop canvas that its button loads additively.
        void FuelShop()
        {
            controllers = new GameObject("InterfaceControllers", typeof(InterfaceControllersModel)).GetComponent<InterfaceControllersModel>();
            var menu = Obj("Menu");
            menu.SetActive(false);
            var menuView = menu.AddComponent<InterfaceControllersView>();
            Set(menuView, ("_shadesContainer", Obj("Shades")));
            // Init connects the controllers model to the inactive menu view.
            controllers.Init(menuView);

            var canvas = Obj("GetCoinsAndFuelCanvas");
            var t = canvas.transform;
            var view = canvas.AddComponent<GetCoinsAndFuelView>();
            coinPacks = Many<Button>("CoinPack", t, 5);
            fuelPacks = Many<Button>("FuelPack", t, 5);
            coinPrices = Many<Text>("CoinPrice", t, 5);
            fuelForVideo = Ui<Button>("FuelForVideo", t);
            fuelPage = Ui<Button>("FuelPage", t);
            coinsPage = Ui<Button>("CoinsPage", t);
            coinsContent = Obj("Coins", t);
            fuelContent = Obj("Fuel", t);
            videoBlocked = Obj("VideoBlocked", t);
            // The view's lists are filled by name. Buy tests use the five coin and five fuel pack
            // buttons and the coin price texts.
            Set(view, ("_currencyBtns", coinPacks), ("_fuelBtns", fuelPacks),
                ("_currencyText", Many<Text>("Coins", t, 1)), ("_fuelText", Many<Text>("FuelCount", t, 1)),
                ("_mainPanel", Obj("Main", t)), ("_currencyContent", coinsContent), ("_fuelContent", fuelContent),
                ("_noVideoPanel", Obj("NoVideo", t)), ("_closeVideoBtn", Ui<Button>("CloseVideo", t)),
                ("_getFuelForAdvert", fuelForVideo), ("_getFuelForAdvertBlocked", videoBlocked), ("_timeForAdvert", Ui<Text>("VideoTime", t)),
                ("_currencyBtn", coinsPage), ("_fuelBtn", fuelPage),
                ("_closeBtnFuel", Ui<Button>("CloseFuel", t)), ("_closeBtnCurrency", Ui<Button>("CloseCoins", t)),
                ("_fuelTimerBtn", Ui<Button>("FuelTimer", t)), ("_fuelTimerText", Ui<Text>("FuelTimerText", t)),
                ("_infinityFuelIcons", Many<Image>("Infinity", t, 1)), ("firstItemCoinImage", Obj("FirstCoin", t)),
                ("lastItemCoinImage", Obj("LastCoin", t)), ("_energyFill", Ui<Image>("EnergyFill", t)),
                ("_currencyBenefit", Many<Text>("CoinBenefit", t, 5)), ("_currencyValues", Many<Text>("CoinValue", t, 5)),
                ("_currencyPrices", coinPrices), ("_fuelBenefits", Many<Text>("FuelBenefit", t, 4)),
                ("_fuelValues", Many<Text>("FuelValue", t, 4)), ("_fuelPrices", Many<Text>("FuelPrice", t, 5)),
                ("_animationS", Ui<Animation>("AnimS", t)), ("_animationT", Ui<Animation>("AnimT", t)));
            // One step lets the shop view's Start run with its fields set.
            EngineLoop.Step();
        }

        void OpenFuelShop()
        {
            // The fuel button loads the GetCoinsAndFuel scene. After 0.05 seconds that scene is
            // the last one loaded, and the fuel tab is showing.
            controllers.OnButtonAddFuelClick();
            EngineLoop.Run(0.05f);
            Assert.Equal("GetCoinsAndFuel", EngineLoop.LoadedScenes.Last());
            Assert.True(fuelContent.activeSelf);
        }

        [Fact]
        public void J24_BuyFuelWithCoins_SeeCoinPacks_GetFuelForAVideo()
        {
            FuelShop();
            Progress.game.currency = 1500;
            Progress.gameEnergy.energy = 0;
            GameEnergy.Reset();
            OpenFuelShop();

            // Pack 2 costs 1000 coins: 1500 - 1000 leaves 500, and fuel goes from 0 to 12.
            Click(fuelPacks[2]);
            Assert.Equal(500, Progress.game.currency);
            Assert.Equal(12, GameEnergy.GetEnergy);

            Click(coinsPage);
            Assert.True(coinsContent.activeSelf);
            // Coin packs show fixed dollar prices. Pack 0 starts a store purchase of Rubies1, and
            // no coins arrive while it is unpaid.
            Assert.Equal(new[] { "$0.99", "$2.99", "$5.99", "$11.99", "$24.99" }, coinPrices.Select(p => p.text));
            Purchaser.Attempts.Clear();
            Click(coinPacks[0]);
            Assert.Equal(new[] { Purchaser.Rubies1 }, Purchaser.Attempts);
            Assert.Equal(500, Progress.game.currency);

            Click(fuelPage);
            try
            {
                // The video flag is reset in finally so that no later test sees a watched video.
                AdvertWrapper.TestVideoWatched = true;
                Click(fuelForVideo);
            }
            finally { AdvertWrapper.TestVideoWatched = false; }
            // One video adds 1 fuel, taking 12 to 13. After a step the video button is hidden and
            // the blocked marker is shown.
            Assert.Equal(13, GameEnergy.GetEnergy);
            EngineLoop.Step();
            Assert.False(fuelForVideo.gameObject.activeSelf);
            Assert.True(videoBlocked.activeSelf);

            // The back button closes the shop.
            var main = GameObject.Find("Main");
            // The Escape handling needs an object with the Game component, which is looked up by
            // name in Progress's assembly.
            new GameObject("Game").AddComponent(typeof(Progress).Assembly.GetType("Game"));
            EngineLoop.PressKey(KeyCode.Escape);
            EngineLoop.Step();
            Assert.False(main.activeSelf);
            Assert.Empty(EngineLoop.Errors);
        }

        [Fact]
        public void FuelRules_TooFewCoinsShowsCoinPacks_UnwatchedVideoAndUnpaidStoreGiveNothing()
        {
            FuelShop();
            // 999 coins is one short of pack 2's 1000. No fuel is added, and the shop switches to
            // the coin packs.
            Progress.game.currency = 999;
            Progress.gameEnergy.energy = 1;
            GameEnergy.Reset();
            OpenFuelShop();

            Click(fuelPacks[2]);
            Assert.Equal(999, Progress.game.currency);
            Assert.Equal(1, GameEnergy.GetEnergy);
            Assert.True(coinsContent.activeSelf);
            Assert.False(fuelContent.activeSelf);

            Click(fuelPage);
            Click(fuelForVideo);
            // Neither the unwatched video nor the unpaid last pack adds fuel or turns on infinite
            // fuel.
            Click(fuelPacks[4]);
            Assert.Equal(1, GameEnergy.GetEnergy);
            Assert.False(Progress.gameEnergy.isInfinite);
        }
    }
}
