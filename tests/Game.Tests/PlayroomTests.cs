/*
 * Builds the playroom panel and its three minigame scenes (Fortune, GameMan, Hidden) by hand as
 * GameObject trees, then drives them by invoking button clicks and advancing EngineLoop frames or
 * seconds. Private fields are wired by name through EngineLoop.SetField while each scene root is
 * still inactive, and the root is activated only at the end, so components wake with their
 * references already set. Scenes that the playroom loads are built from an EngineLoop.SceneLoaded
 * handler that each test registers before clicking. The static Progress save and a
 * MiniGamesTimerManager are prepared in the constructor. Every root is remembered so Dispose can
 * switch them off, and each test must finish with no engine errors logged.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    // The playroom and its three games, built as their scenes hold them; a game's scene is built
    // when the playroom loads it.
    public class PlayroomTests : EngineFixture, IDisposable
    {
        /// <summary>
        /// Every scene root made by Root, in creation order; Dispose deactivates each one before
        /// the fixture is torn down.
        /// </summary>
        readonly List<GameObject> roots = new List<GameObject>();

        /// <summary>
        /// xUnit creates a new instance per test, so this runs before each test: it reloads
        /// Progress, marks the first minigame wait as already done, and sets up the wait timers.
        /// </summary>
        public PlayroomTests()
        {
            Progress.Load();
            // A player who has waited out the first wait of the minigames.
            Progress.game.minigamesTimeReseted = true;
            // Created active with no parent, so it is live before any scene is built. Both waits
            // are 600 seconds, which is why the wait tests expect "10:00" or "09:59" and re-open
            // Hidden at 601 seconds.
            var timers = Add<MiniGamesTimerManager>("MiniGamesTimerManager", null);
            timers.timeNeededForGameMan = 600;
            timers.timeNeededForHidden = 600;
        }

        // No script may have failed in a frame (the engine logs what Unity would print).
        public new void Dispose()
        {
            // Resets the static ad flag so a test that set it to true cannot make a later test's
            // video count as watched.
            AdvertWrapper.TestVideoWatched = false;
            // Their OnDisable takes them off the game's static events.
            foreach (var root in roots)
                root.SetActive(false);
            // The errors are copied before base.Dispose runs and asserted only afterwards, so the
            // fixture is always torn down even when logged errors fail the test.
            var errors = EngineLoop.Errors.ToList();
            base.Dispose();
            Assert.Empty(errors);
        }

        /// <summary>
        /// Creates a named object, parents it with worldPositionStays false so its local transform
        /// stays as created, then adds the components in argument order (for example Image before
        /// Button on a slot).
        /// </summary>
        static GameObject Go(string name, Transform parent, params Type[] components)
        {
            var go = new GameObject(name);
            if (parent != null)
                go.transform.SetParent(parent, false);
            foreach (var component in components)
                go.AddComponent(component);
            return go;
        }

        /// <summary>
        /// Inactive from creation, so its components do not run Awake or OnEnable until the code
        /// under test shows it.
        /// </summary>
        static GameObject Hidden(string name, Transform parent)
        {
            var go = Go(name, parent);
            go.SetActive(false);
            return go;
        }

        static T Add<T>(string name, Transform parent) where T : Component
        {
            return Go(name, parent, typeof(T)).GetComponent<T>();
        }

        /// <summary>
        /// Fields alternate between a field name and its value, so the count must be even; Set(x,
        /// "_a", 1, "_b", 2) sets two fields on x.
        /// </summary>
        static void Set(object target, params object[] fields)
        {
            for (int i = 0; i < fields.Length; i += 2)
                EngineLoop.SetField(target, (string)fields[i], fields[i + 1]);
        }

        /// <summary>
        /// Starts inactive with a RectTransform so children and field wiring can be added first;
        /// registering it in roots lets Dispose disable it.
        /// </summary>
        GameObject Root(string name)
        {
            var root = new GameObject(name, typeof(RectTransform));
            root.SetActive(false);
            roots.Add(root);
            return root;
        }

        /// <summary>
        /// Returns local time minus the given seconds, formatted with InvariantCulture so digits
        /// and calendar do not follow the current culture; Ago(10, "dd.MM HH:mm:ss") gives the
        /// day.month and clock time of ten seconds ago.
        /// </summary>
        static string Ago(double seconds, string format)
        {
            return DateTime.Now.AddSeconds(-seconds).ToString(format, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Maps a sector type name to its saved booster count; any name not matched falls through
        /// to the revive count.
        /// </summary>
        static int Boosters(string type)
        {
            switch (type)
            {
                case "Magnet": return Progress.game.boostMagnet;
                case "Turbo": return Progress.game.boostTurbo;
                case "TripleRockets": return Progress.game.boostTripleRockets;
                default: return Progress.game.boostRevive;
            }
        }

        // ---- the playroom panel: one item per minigame of the shop (Fortune, GameMan, Hidden) ----

        Button[] playButtons = new Button[3];
        /// <summary>
        /// Index 0 is Fortune, 1 GameMan and 2 Hidden, matching the order of the item controllers
        /// below and the play buttons the tests click.
        /// </summary>
        Text[] timerTexts = new Text[3];

        /// <summary>
        /// Each of the three items gets play and info buttons, a caption, a hidden timer object
        /// with its text, a hidden description and a progress bar. The view receives all three
        /// through _containers before the root is activated.
        /// </summary>
        void Playroom()
        {
            var root = Root("Playroom");
            root.AddComponent<PlayroomModel>();
            var view = root.AddComponent<PlayroomView>();
            var items = new PlayroomItemController[3];
            for (int i = 0; i < 3; i++)
            {
                items[i] = Add<PlayroomItemController>("Item" + i, root.transform);
                playButtons[i] = Add<Button>("Play", items[i].transform);
                timerTexts[i] = Add<Text>("TimerText", items[i].transform);
                Set(items[i], "_buttonPlay", playButtons[i], "_buttonDescription", Add<Button>("Info", items[i].transform),
                    "_playCaption", Go("Caption", items[i].transform), "_timerObject", Hidden("Timer", items[i].transform),
                    "_timerText", timerTexts[i], "description", Hidden("Description", items[i].transform),
                    "_progressBar", Add<Image>("Bar", items[i].transform));
            }
            // The array is handed over whole, so the view's item order is the creation order: 0,
            // 1, 2.
            Set(view, "_containers", items);
            root.SetActive(true);
        }

        // ---- the Fortune scene: the wheel with four booster sectors, and the free candy offer ----

        Fortune fortune;
        FortuneView fortuneView;
        GameObject candyPanel, videoDisabled;
        Button videoButton;

        /// <summary>
        /// Four sectors sit under the wheel in fortune.sectors in the order Magnet, Turbo,
        /// TripleRockets, Revive. J25 relies on sector index i resting at i * 90 degrees.
        /// </summary>
        void FortuneScene()
        {
            var root = Root("FortuneRoot");
            var go = Go("Fortune", root.transform);
            fortune = go.AddComponent<Fortune>();
            fortuneView = go.AddComponent<FortuneView>();
            fortune.wheel = Go("Wheel", go.transform).transform;
            var prizes = new[] { FortuneSector.SectorType.Magnet, FortuneSector.SectorType.Turbo, FortuneSector.SectorType.TripleRockets, FortuneSector.SectorType.Revive };
            for (int i = 0; i < prizes.Length; i++)
            {
                var sector = Add<FortuneSector>(prizes[i].ToString(), fortune.wheel);
                sector.sectorType = prizes[i];
                // Amounts 1 to 4 make each prize distinct (Magnet 1, Turbo 2, TripleRockets 3,
                // Revive 4), so the booster total identifies which sector paid.
                sector.amount = i + 1;
                fortune.sectors.Add(sector);
            }
            // The spin button also carries an Image, and has a Glow animation child.
            var spin = Go("Spin", go.transform, typeof(Image), typeof(Button));
            Add<Animation>("Glow", spin.transform);
            fortuneView.btnSpin = spin.GetComponent<Button>();
            fortuneView.txtCandies = Add<Text>("Candies", go.transform);
            fortuneView.animLasVegas = Add<Animation>("Lamps", go.transform);

            // The free candy offer sits beside the wheel under the same root; its main panel and
            // the disabled-video panel start hidden until the offer opens.
            var candy = Add<FreeCandyView>("FreeCandy", root.transform);
            candyPanel = Hidden("Panel", candy.transform);
            videoButton = Add<Button>("Video", candyPanel.transform);
            videoDisabled = Hidden("VideoDisabled", candyPanel.transform);
            Add<Text>("Timer", videoDisabled.transform);
            Set(candy, "_mainPanel", candyPanel, "_noVideoPanel", Hidden("NoVideo", candy.transform), "_videoBtn", videoButton,
                "_closeCandyBtn", Add<Button>("Close", candyPanel.transform), "_videoBtnDisabled", videoDisabled);
            root.SetActive(true);
        }

        [Fact]
        public void J25_SpinTakesACandyStopsOnASectorAndSavesItsPrize()
        {
            Progress.game.candy = 1;
            // Registered before the click, so FortuneScene runs when the load happens and fills
            // the fortune fields that the asserts use.
            EngineLoop.SceneLoaded += scene => { if (scene == "Fortune") FortuneScene(); };
            Playroom();
            playButtons[0].onClick.Invoke();
            EngineLoop.Step();
            Assert.Contains("Fortune", EngineLoop.LoadedScenes);
            Assert.Equal("1", fortuneView.txtCandies.text);

            int stoppedOn = -1;
            fortune.OnSpinEnded += sector => stoppedOn = sector;
            fortuneView.btnSpin.onClick.Invoke();
            Assert.True(fortune.isSpinning);
            // Half a second beyond spinTime leaves room for the spin to finish and settle.
            EngineLoop.Run(fortune.spinTime + 0.5f);

            Assert.False(fortune.isSpinning);
            Assert.InRange(stoppedOn, 0, 3);
            // The rest angle follows the index: stopping on index 2 (TripleRockets) leaves z at
            // 180.
            Assert.Equal(stoppedOn * 90f, fortune.wheel.localRotation.eulerAngles.z, 0.01f);
            var won = fortune.sectors[stoppedOn];
            // Reloads Progress, so the checks below see the values Load returns after the spin.
            // For a stop on Turbo: candy 0, boostTurbo 2, and a total of 2 across all four
            // boosters.
            Progress.Load();
            Assert.Equal(0, Progress.game.candy);
            Assert.Equal(won.amount, Boosters(won.sectorType.ToString()));
            // The total over all four boosters equals the won amount, so no other sector was
            // credited.
            Assert.Equal(won.amount, new[] { "Magnet", "Turbo", "TripleRockets", "Revive" }.Sum(Boosters));
        }

        [Fact]
        public void WithoutCandyTheWheelDoesNotSpinAndTheFreeCandyOfferOpens()
        {
            FortuneScene();
            EngineLoop.Step();
            Assert.False(fortune.canSpin);

            // Both the button and a direct DoSpin call are tried; neither may move the wheel from
            // 0 degrees or credit a booster, and the button opens the candy offer.
            fortuneView.btnSpin.onClick.Invoke();
            fortune.DoSpin();
            EngineLoop.Run(fortune.spinTime + 0.5f);

            Assert.False(fortune.isSpinning);
            Assert.Equal(0f, fortune.wheel.localRotation.eulerAngles.z);
            Assert.Equal(0, new[] { "Magnet", "Turbo", "TripleRockets", "Revive" }.Sum(Boosters));
            Assert.True(candyPanel.activeSelf);
        }

        [Fact]
        public void J26_AWatchedVideoGivesACandyAndClosesTheOfferForTheCooldown()
        {
            FortuneScene();
            EngineLoop.Step();
            fortuneView.btnSpin.onClick.Invoke();

            videoButton.onClick.Invoke();          // the ad says "not watched": nothing
            EngineLoop.Run(0.5f);
            Assert.Equal(0, Progress.game.candy);
            Assert.True(videoButton.gameObject.activeSelf);

            // With the flag set, the next video click counts as watched.
            AdvertWrapper.TestVideoWatched = true;
            videoButton.onClick.Invoke();
            EngineLoop.Step();
            Assert.Equal(1, Progress.game.candy);
            Assert.Equal("1", fortuneView.txtCandies.text);
            Assert.True(fortune.canSpin);
            Assert.False(videoButton.gameObject.activeSelf);
            Assert.True(videoDisabled.activeSelf);
            // Either value is accepted because the three-minute cooldown may already have lost a
            // second by the time the text is read; 03:00 is 180 seconds.
            Assert.Contains(videoDisabled.GetComponentInChildren<Text>().text, new[] { "02:59", "03:00" });
        }

        [Fact]
        public void OutOfCandyThePlayroomOffersTheWheelOnlyAfterTheCooldown()
        {
            Progress.game.lastVideoWatchedTime = Ago(10, "dd.MM HH:mm:ss");
            Playroom();
            EngineLoop.Step();
            Assert.False(playButtons[0].gameObject.activeSelf);
            Assert.Equal("NO CANDIES", timerTexts[0].text);

            // 181 seconds is one second past the 180-second cooldown, so one frame later the play
            // button returns.
            Progress.game.lastVideoWatchedTime = Ago(181, "dd.MM HH:mm:ss");
            EngineLoop.Step();
            Assert.True(playButtons[0].gameObject.activeSelf);
        }

        // ---- the GameMan scene: a 5x5 grid, two shapes (Magnet, Turbo) and one 50-coin cell ----

        GameObject gameManRoot, finishWindow, outOfAttemptsPanel, confirmWindow;
        GameManLogic gameMan;
        GameManView gameManView;
        Button playButton, closeButton, noThanksButton, okButton, confirmButton, declineButton;
        Transform rewards;
        Text attemptsText;

        /// <summary>
        /// Each shape appears with a chance of 1, and both matrices have two true entries; J27
        /// expects two cells of each shape's item on the grid.
        /// </summary>
        static GameManPatternManager.PatternElement Shape(GameManSlot.Item item, params bool[] matrix)
        {
            return new GameManPatternManager.PatternElement { currentItem = item, percentOfAppear = 1f, matrix = matrix };
        }

        /// <summary>
        /// A 5x5 grid of 25 slots. The two shapes take 4 cells and coinCells takes the coin cells,
        /// so one coin cell leaves 25 - 4 - 1 = 20 empty and two leave 19.
        /// </summary>
        void GameManScene(int coinCells = 1)
        {
            var root = gameManRoot = Root("GameManRoot");
            root.AddComponent<ScaleGameMan>();
            gameMan = root.AddComponent<GameManLogic>();
            gameManView = root.AddComponent<GameManView>();
            var patterns = root.AddComponent<GameManPatternManager>();
            patterns.patternElements = new List<GameManPatternManager.PatternElement>
            {
                Shape(GameManSlot.Item.Magnet, true, true, false, false, false, false),
                Shape(GameManSlot.Item.Turbo, true, false, false, true, false, false)
            };
            // One entry, so the coin-cell count is fixed by the argument: 1 gives 50 coins and 2
            // give 100.
            patterns.countsOfCoins = new[] { coinCells };
            patterns.countOfPatterns = 2;
            gameMan.patternManager = patterns;
            gameMan.moreAttemptsPrice = 50;
            // Four attempts: J27 spends them on two Magnet cells, one coin cell and one empty
            // cell, which brings the attempts text to "0". Three more attempts are then offered
            // for 50.
            Set(gameMan, "_attempts", 4, "_attemptsToBuy", 3, "_gameManView", gameManView);

            // The coin prefab stays hidden, and the bank target sits at x = 300.
            var coins = Add<CoinsAnimation>("CoinsAnimation", root.transform);
            coins.coinPrefab = Hidden("Coin", root.transform);
            coins.coinPrefab.AddComponent<Image>();
            coins.coinPrefab.AddComponent<CoinAnimationItem>();
            coins.pointB = Go("CoinsBank", root.transform).transform;
            coins.pointB.position = new Vector3(300f, 0f, 0f);
            coins.text = Add<Text>("Coins", root.transform);

            for (int i = 0; i < 25; i++)
            {
                // Each slot carries an Image and a Button, plus one child per item type except
                // Undefined, a shadow child, and itself as CoinsBankTra.
                var slot = Go("Slot" + i, root.transform, typeof(Image), typeof(Button)).AddComponent<GameManSlot>();
                foreach (GameManSlot.Item item in Enum.GetValues(typeof(GameManSlot.Item)))
                    if (item != GameManSlot.Item.Undefined)
                        Go(item.ToString(), slot.transform, typeof(Image));
                slot.sha = Go("shadow", slot.transform);
                slot.CoinsBankTra = slot.transform;
                Set(slot, "_slotButton", slot.GetComponent<Button>(), "_slotImage", slot.GetComponent<Image>(), "_gameManLogic", gameMan);
                gameManView.slots.Add(slot);
            }

            // The pre-game window and its Play group start hidden; the play button inside must be
            // clicked before slots are opened.
            var pre = Hidden("PreGameWindow", root.transform).AddComponent<GameManPreGameWindow>();
            var play = Hidden("Play", pre.transform);
            playButton = Add<Button>("PlayButton", play.transform);
            Set(pre, "_waitTransform", Hidden("Wait", pre.transform).transform, "_playTransform", play.transform, "_playButton", playButton,
                "_timerMinutesText", Add<Text>("Minutes", pre.transform), "_timerSecondsText", Add<Text>("Seconds", pre.transform),
                "_gameManView", gameManView, "_attemptsPanel", Hidden("AttemptsPannel", root.transform), "totorial", Hidden("Tutorial", pre.transform));

            // The reward children are named Magnet and Turbo because J27 finds them by name to see
            // which reward shows.
            finishWindow = Hidden("FinishWindow", root.transform);
            outOfAttemptsPanel = Go("OutOfAttempts", finishWindow.transform);
            rewards = Go("Rewards", finishWindow.transform).transform;
            Go("Magnet", rewards);
            Go("Turbo", rewards);
            noThanksButton = Add<Button>("NoThanks", outOfAttemptsPanel.transform);
            okButton = Add<Button>("Ok", finishWindow.transform);
            Set(finishWindow.AddComponent<GameManFinishWindow>(), "_outOfAttemptsPanel", outOfAttemptsPanel, "_finishPanel", rewards,
                "_buyAttemptsButton", Add<Button>("Buy", outOfAttemptsPanel.transform), "_noThanksButton", noThanksButton, "_okButton", okButton,
                "_priceText", Add<Text>("Price", outOfAttemptsPanel.transform), "_rewardsContainer", rewards, "_gameManView", gameManView);

            confirmWindow = Hidden("ConfirmWindow", root.transform);
            confirmButton = Add<Button>("Yes", confirmWindow.transform);
            declineButton = Add<Button>("No", confirmWindow.transform);
            // Confirm and decline are checked in ClosingGameManAsksOnlyOnceARoundIsInPlay.
            Set(confirmWindow.AddComponent<GameManCloseConfirmWindow>(), "_confirmButton", confirmButton, "_declineButton", declineButton, "_gameManView", gameManView);

            closeButton = Add<Button>("Close", root.transform);
            attemptsText = Add<Text>("Attempts", root.transform);
            Set(gameManView, "_closeButton", closeButton, "_attemptsCountText", attemptsText,
                "_countOfMagnet", Add<Text>("Magnets", root.transform), "_countOfTurbo", Add<Text>("Turbos", root.transform),
                "_gameManLogic", gameMan, "_gameManFinishWindow", finishWindow, "_gameManPreGameWindow", pre,
                "_gameManCloseConfirmWindow", confirmWindow, "buyCoins", Add<Button>("BuyCoins", root.transform), "coins", Add<Text>("Currency", root.transform));
            root.SetActive(true);
        }

        void OpenSlots(GameManSlot.Item item, int count = 10)
        {
            // ToList takes the pick before any click changes isOpened. The default of 10 is more
            // than any item has here, so it opens every cell of that item.
            foreach (var slot in gameManView.slots.Where(s => s.currentItem == item && !s.isOpened).Take(count).ToList())
                slot._slotButton.onClick.Invoke();
        }

        [Fact]
        public void J27_GameManDealsAGridAndCreditsWhatTheClicksWin()
        {
            Progress.tutorial.isGameMan = true;
            EngineLoop.SceneLoaded += scene => { if (scene == "GameMan") GameManScene(); };
            Playroom();
            playButtons[1].onClick.Invoke();
            EngineLoop.Run(0.5f);
            Assert.True(gameManRoot.activeSelf);

            var dealt = gameManView.slots.GroupBy(s => s.currentItem).ToDictionary(g => g.Key, g => g.Count());
            Assert.Equal(2, dealt[GameManSlot.Item.Magnet]);
            Assert.Equal(2, dealt[GameManSlot.Item.Turbo]);
            Assert.Equal(1, dealt[GameManSlot.Item.Coin50]);
            Assert.Equal(20, dealt[GameManSlot.Item.Empty]);

            playButton.onClick.Invoke();
            // Opening both Magnet cells completes that shape, so the finish window shows only the
            // Magnet reward and credits one magnet, while Turbo stays at 0.
            OpenSlots(GameManSlot.Item.Magnet);
            OpenSlots(GameManSlot.Item.Coin50);
            OpenSlots(GameManSlot.Item.Empty, 1);
            Assert.Equal("0", attemptsText.text);
            EngineLoop.Run(4f);
            Assert.Equal(50, Progress.game.currency);       // the coin cell's coins fly to the bank
            Assert.True(outOfAttemptsPanel.activeSelf);     // more attempts are offered once

            noThanksButton.onClick.Invoke();
            EngineLoop.Run(3f);
            // Declining the extra attempts moves straight to the reward window, which hides the
            // offer panel.
            Assert.True(finishWindow.activeSelf);
            Assert.False(outOfAttemptsPanel.activeSelf);
            Assert.True(rewards.Find("Magnet").gameObject.activeSelf);
            Assert.False(rewards.Find("Turbo").gameObject.activeSelf);
            Assert.Equal(1, Progress.game.boostMagnet);
            Assert.Equal(0, Progress.game.boostTurbo);

            // Closing after the reward leaves the scene, starts the GameMan wait, and hides the
            // playroom's GameMan button.
            okButton.onClick.Invoke();
            EngineLoop.Step();
            Assert.False(gameManRoot.activeSelf);
            Assert.False(MiniGamesTimerManager.Instance.CanPlayGameMan());
            Assert.False(playButtons[1].gameObject.activeSelf);
        }

        [Fact]
        public void GameManCoinsOfTwoCellsKeepTheirSoundUntilTheLastLands()
        {
            Progress.tutorial.isGameMan = true;
            GameManScene(coinCells: 2);
            EngineLoop.Run(0.1f);
            playButton.onClick.Invoke();
            OpenSlots(GameManSlot.Item.Coin50);

            bool soundStarted = false;
            // The 1000-frame cap ends the loop if the coins never land, in which case the equality
            // after it fails.
            for (int frame = 0; frame < 1000 && Progress.game.currency < 100; frame++)
            {
                EngineLoop.Step();
                bool playing = Lorvizo.Audio.AudioManager.instance.GetComponents<AudioSource>().Any(s => s.isPlaying && s.loop && s.clip.name == "OnHiddenScore");
                soundStarted |= playing;
                // Checked only while coins are still short of 100, so the frame in which the last
                // coin lands may stop the sound.
                if (soundStarted && Progress.game.currency < 100)
                    Assert.True(playing);
            }
            Assert.Equal(100, Progress.game.currency);
            // After the last coin, no source may still play that clip.
            Assert.DoesNotContain(Lorvizo.Audio.AudioManager.instance.GetComponents<AudioSource>(), s => s.isPlaying && s.clip.name == "OnHiddenScore");
        }

        [Fact]
        public void ClosingGameManAsksOnlyOnceARoundIsInPlay()
        {
            Progress.tutorial.isGameMan = true;
            GameManScene();
            EngineLoop.Run(0.1f);
            closeButton.onClick.Invoke();           // not played yet: leaves at once, no wait
            Assert.False(gameManRoot.activeSelf);
            Assert.True(MiniGamesTimerManager.Instance.CanPlayGameMan());

            // Reactivating the same root runs the scene's enable path again, and a short run lets
            // it settle before Play is clicked.
            gameManRoot.SetActive(true);
            EngineLoop.Run(0.1f);
            playButton.onClick.Invoke();
            closeButton.onClick.Invoke();
            Assert.True(confirmWindow.activeSelf);
            declineButton.onClick.Invoke();
            Assert.False(confirmWindow.activeSelf);
            Assert.True(gameManRoot.activeSelf);

            closeButton.onClick.Invoke();
            confirmButton.onClick.Invoke();
            Assert.False(gameManRoot.activeSelf);
            Assert.False(MiniGamesTimerManager.Instance.CanPlayGameMan());
        }

        // ---- the Hidden scene: two places for each of four item types; three types become tasks ----

        GameObject hiddenRoot, timeUpWindow, finalPanel;
        HiddenConfig hiddenConfig;
        HiddenLogic hiddenLogic;
        HiddenTaskContainer[] tasks;
        List<Button> items;
        Button fakeButton, buyTimeButton, finalButton, refreshButton;
        Text hiddenTimerText;

        /// <summary>
        /// chanceOfBecomingTask is the same 0.25 for every type, and givesMoney is true only when
        /// currency is above zero: Sock 20 and Wallet 50 give money, Magnet gives a booster,
        /// KeySilver neither.
        /// </summary>
        static HiddenConfig.HiddenItemType ItemType(string name, float currency, bool booster = false)
        {
            return new HiddenConfig.HiddenItemType { typeName = name, chanceOfBecomingTask = 0.25f, givesMoney = currency > 0, currency = currency, givesBooster = booster };
        }

        /// <summary>
        /// One icon per type name under the task's icons panel, named after the type.
        /// </summary>
        static HiddenTaskContainer.TaskItem[] TaskIcons(Transform parent, string[] types)
        {
            return types.Select(type => new HiddenTaskContainer.TaskItem { name = type, items = new[] { Go(type, parent) } }).ToArray();
        }

        /// <summary>
        /// Eight places hold two of each type, since i % 4 picks the type: places 0 and 4 are Sock,
        /// and 3 and 7 are KeySilver. The 30-second game, 20 bought seconds and 5-second penalty
        /// give J28's "00:24" and "00:20".
        /// </summary>
        void HiddenScene()
        {
            var root = hiddenRoot = Root("HiddenRoot");
            var types = new[] { "Sock", "Wallet", "Magnet", "KeySilver" };
            hiddenConfig = root.AddComponent<HiddenConfig>();
            hiddenConfig.itemTypes = new List<HiddenConfig.HiddenItemType> { ItemType("Sock", 20), ItemType("Wallet", 50), ItemType("Magnet", 0, true), ItemType("KeySilver", 0) };
            hiddenConfig.buyTimeCount = 20;
            hiddenConfig.minusTimeCount = 5;
            hiddenLogic = root.AddComponent<HiddenLogic>();
            var view = root.AddComponent<HiddenView>();
            var timer = root.AddComponent<HiddenInGameTimer>();
            Set(timer, "_timerAnim", Add<Animation>("Clock", root.transform), "_logic", hiddenLogic, "_timeForGame", 30f);
            Set(hiddenLogic, "_hiddenConfig", hiddenConfig, "_hiddenTimer", timer);

            var map = Go("Map", root.transform).transform;
            items = new List<Button>();
            for (int i = 0; i < types.Length * 2; i++)
            {
                var place = Go("Place" + i, map);
                place.transform.position = new Vector3(i - 4, -3f, 0f);
                // The name "Item_<type>_<index>" is what TypeOf splits to recover the type.
                items.Add(Go("Item_" + types[i % 4] + "_" + i, place.transform, typeof(Image), typeof(Button)).GetComponent<Button>());
            }
            fakeButton = Add<Button>("Background", map);
            // A tap on the background counts as a wrong tap.
            fakeButton.onClick.AddListener(hiddenLogic.OnBtnFakeClick);

            var tasksPanel = Go("Tasks", root.transform);
            tasks = new HiddenTaskContainer[3];
            for (int i = 0; i < 3; i++)
            {
                tasks[i] = Add<HiddenTaskContainer>("Task" + i, tasksPanel.transform);
                // Tasks sit at x = -1, 0, 1 along y = 3, above the places at y = -3; the
                // collector's coins start from their panel.
                tasks[i].transform.position = new Vector3(i - 1, 3f, 0f);
                tasks[i].view = view;
                tasks[i].foundObject = Go("Found", tasks[i].transform);
                tasks[i].notFoundObject = Go("NotFound", tasks[i].transform);
                tasks[i].descriptionPanel = Go("Description", tasks[i].transform);
                tasks[i].iconsPanel = Go("Icons", tasks[i].transform);
                tasks[i].glowPanel = Go("Glow", tasks[i].transform);
                tasks[i].buttonDescription = Add<Button>("Info", tasks[i].transform);
                tasks[i].items = TaskIcons(tasks[i].iconsPanel.transform, types);
            }

            // The flying item template starts hidden and takes half a second per flight; J28
            // clicks two items in a row without stepping in between.
            var flying = Hidden("FlyingItem", root.transform).AddComponent<HiddenCollectedItemController>();
            flying._animationController = flying.gameObject.AddComponent<Animation>();
            flying._hiddenView = view;
            flying.totalTime = 0.5f;
            // One hidden not-found marker per task container.
            var notFound = new HiddenNotFound[3];
            for (int i = 0; i < 3; i++)
            {
                notFound[i] = Hidden("NotFound" + i, root.transform).AddComponent<HiddenNotFound>();
                notFound[i]._animationController = notFound[i].gameObject.AddComponent<Animation>();
                notFound[i]._hiddenView = view;
            }

            var coins = Add<CoinsAnimation>("Collector", root.transform);
            coins.coinPrefab = Hidden("Coin", root.transform);
            coins.coinPrefab.AddComponent<Image>();
            coins.coinPrefab.AddComponent<CoinAnimationItem>();
            coins.pointA = tasksPanel.transform;
            coins.pointB = Go("Bank", root.transform).transform;
            coins.pointB.position = new Vector3(3f, 3f, 0f);
            coins.text = Add<Text>("Coins", root.transform);

            timeUpWindow = Hidden("TimeUp", root.transform);
            buyTimeButton = Add<Button>("BuyTime", timeUpWindow.transform);
            Set(timeUpWindow.AddComponent<HiddenFinishWindow>(), "_buyTimeButton", buyTimeButton, "_exitGameButton", Add<Button>("Exit", timeUpWindow.transform),
                "_textTimer", Add<Text>("Countdown", timeUpWindow.transform), "_hiddenLogic", hiddenLogic, "_hiddenConfig", hiddenConfig);

            finalPanel = Hidden("Final", root.transform);
            finalButton = Add<Button>("Ok", finalPanel.transform);
            refreshButton = Add<Button>("Refresh", finalPanel.transform);
            // The Refresh button's listener is added here by hand, as for the background button.
            refreshButton.onClick.AddListener(hiddenLogic.OnRefreshClick);   // the scene wires this button
            hiddenTimerText = Add<Text>("Time", root.transform);
            Set(view, "_hiddenLogic", hiddenLogic, "_itemsContainer", map, "_taskContainers", tasks, "_timerText", hiddenTimerText,
                "_finishWindow", timeUpWindow, "_leaveGameWindow", Hidden("Leave", root.transform), "_sceneClearedMessage", Hidden("Cleared", root.transform),
                "_finalPanel", finalPanel, "_finalPanelButton", finalButton, "_tasksPanel", tasksPanel, "_timerPanel", Go("TimerPanel", root.transform),
                "_resourcesPanel", Go("Resources", root.transform), "_buttonsPanel", Go("Buttons", root.transform),
                "_minusTimeAnim", Add<Animation>("MinusTime", root.transform), "_rewardAnim", Add<Animation>("Reward", root.transform),
                "_collectedItemTemplate", flying, "_notFoundItems", notFound, "_coinsAnimation", coins);
            root.SetActive(true);
        }

        /// <summary>
        /// "Item_Wallet_5".Split('_')[1] is "Wallet"; no type name contains an underscore.
        /// </summary>
        static string TypeOf(Button item) { return item.name.Split('_')[1]; }

        List<Button> ItemsToFind()
        {
            // Only places that are shown and whose Button is enabled count as findable.
            return items.Where(item => item.gameObject.activeInHierarchy && item.enabled).ToList();
        }

        // What the found items give: gold and fuel fly to the collector, the rest is credited at once.
        void AssertCredited(IEnumerable<string> found)
        {
            // Only money types add currency: Sock and Wallet give 20 + 50 = 70, and the float sum
            // is cast to int. Magnets, silver keys and the sock achievement counter each count one
            // per find of their type.
            Assert.Equal((int)found.Sum(type => hiddenConfig.itemTypes.Find(t => t.typeName == type).currency), Progress.game.currency);
            Assert.Equal(found.Count(type => type == "Magnet"), Progress.game.boostMagnet);
            Assert.Equal(found.Count(type => type == "KeySilver"), Progress.game.silverKeys);
            Assert.Equal(found.Count(type => type == "Sock"), Progress.achievements.MasterOfTheSocks.counter);
        }

        [Fact]
        public void J28_HiddenObjectsFoundItemsCountTimeIsBoughtAndTheRewardIsCredited()
        {
            EngineLoop.SceneLoaded += scene => { if (scene == "Hidden") HiddenScene(); };
            Playroom();
            playButtons[2].onClick.Invoke();
            EngineLoop.Run(0.5f);
            Assert.True(hiddenRoot.activeSelf);
            var taskTypes = tasks.Select(task => task.currentItem.name).ToList();
            Assert.Equal(3, taskTypes.Distinct().Count());
            var toFind = ItemsToFind();
            Assert.Equal(taskTypes.OrderBy(t => t), toFind.Select(TypeOf).OrderBy(t => t));   // one place of each task shows

            fakeButton.onClick.Invoke();               // a wrong tap costs 5 of the 30 seconds
            EngineLoop.Step();
            // 30 - 5 leaves 25 seconds, less the time already stepped, and the display drops part
            // seconds, so it reads 00:24.
            Assert.Equal("00:24", hiddenTimerText.text);
            var found = toFind.Take(2).ToList();
            foreach (var item in found)
                item.onClick.Invoke();
            Assert.Equal(2, tasks.Count(task => task.foundObject.activeSelf));

            // After 25 more seconds time is up and the buy-time window opens.
            EngineLoop.Run(25f);
            Assert.True(timeUpWindow.activeSelf);
            AdvertWrapper.TestVideoWatched = true;
            buyTimeButton.onClick.Invoke();
            EngineLoop.Step();
            Assert.False(timeUpWindow.activeSelf);
            Assert.Equal("00:20", hiddenTimerText.text);     // under a second left already read as 0
            // Currency stays 0 after buying time: money from finds is not credited while the round
            // is still running.
            Assert.Equal(0, Progress.game.currency);

            // The round closes on the second time-out and credits only the two finds.
            EngineLoop.Run(30f);                       // time runs out again: the round closes
            Assert.False(hiddenRoot.activeSelf);
            AssertCredited(found.Select(TypeOf));
            Assert.False(MiniGamesTimerManager.Instance.CanPlayHidden());
            EngineLoop.Step();
            Assert.False(playButtons[2].gameObject.activeSelf);
        }

        [Fact]
        public void HiddenTimeUpWindowLeavesByItselfAndCreditsTheFoundItems()
        {
            HiddenScene();
            EngineLoop.Step();
            var found = ItemsToFind().Take(1).ToList();
            found[0].onClick.Invoke();
            EngineLoop.Run(31f);
            Assert.True(timeUpWindow.activeSelf);

            EngineLoop.Run(15f);
            Assert.False(hiddenRoot.activeSelf);
            AssertCredited(found.Select(TypeOf));
        }

        [Fact]
        public void FindingAllThreeHiddenItemsWinsTheRound()
        {
            HiddenScene();
            EngineLoop.Step();
            var found = ItemsToFind();
            foreach (var item in found)
                item.onClick.Invoke();
            EngineLoop.Run(5f);
            Assert.True(finalPanel.activeSelf);
            AssertCredited(found.Select(TypeOf));

            // The second round must offer three findable places again.
            refreshButton.onClick.Invoke();            // another round: only its own finds are added
            var again = ItemsToFind();
            Assert.Equal(3, again.Count);
            foreach (var item in again)
                item.onClick.Invoke();
            EngineLoop.Run(5f);
            Assert.True(finalPanel.activeSelf);
            // Totals cover both rounds, so nothing from the first round is credited twice.
            AssertCredited(found.Concat(again).Select(TypeOf));

            finalButton.onClick.Invoke();
            Assert.False(hiddenRoot.activeSelf);
            Assert.False(MiniGamesTimerManager.Instance.CanPlayHidden());
        }

        [Fact]
        public void MiniGamesWaitTheirTimeBetweenRounds()
        {
            Progress.game.minigamesTimeReseted = false;      // a new player starts on a full wait
            Playroom();
            EngineLoop.Run(0.1f);
            Assert.False(playButtons[1].gameObject.activeSelf);
            Assert.False(playButtons[2].gameObject.activeSelf);
            Assert.Contains(timerTexts[2].text, new[] { "09:59", "10:00" });

            // This save field uses a format with the year, unlike the video time. At 601 seconds
            // Hidden is free again while GameMan still waits.
            Progress.game.lastHiddenPlayedDate = Ago(601, "yyyy.dd.MM HH:mm:ss");
            EngineLoop.Step();
            Assert.True(playButtons[2].gameObject.activeSelf);
            Assert.False(playButtons[1].gameObject.activeSelf);
        }

        [Fact]
        public void MiniGamesWaitTheirTimeOnAThaiDevice()
        {
            var culture = CultureInfo.CurrentCulture;
            CultureInfo.CurrentCulture = new CultureInfo("th-TH");     // Buddhist calendar years
            try
            {
                Progress.game.minigamesTimeReseted = false;
                Playroom();
                EngineLoop.Run(0.1f);
                Assert.False(playButtons[2].gameObject.activeSelf);
                Assert.Contains(timerTexts[2].text, new[] { "09:59", "10:00" });
            }
            finally
            {
                // Restores the culture in finally, so a failed assert cannot leave later tests
                // running under th-TH.
                CultureInfo.CurrentCulture = culture;
            }
        }
    }
}
