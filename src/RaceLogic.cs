using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Lorvizo.Analytics;
using UnityEngine;
using Object = UnityEngine.Object;

public class RaceLogic : MonoBehaviour
{
    public static bool GAME_STARTED;

    private static RaceLogic p_instance;

    public static bool boughtMagnet;
    public static bool boughtTripleRockets;
    public static float tripleRocketsCoof = 1f;
    public static float TripleRocketsCoof_1 = 1f;
    public static float TripleRocketsCoof_2 = 1f;
    public static float TripleRocketsCoof_3 = 1f;
    public static float TripleRocketsCoof_4 = 1f;

    public int candiesCollected;

    /// <summary>
    /// Metres of travel per distance coin, indexed by current level minus one; Update reads
    /// DISTANCE_COINS_DELIMER[_currentLevel - 1], so _currentLevel must stay between 1 and 4.
    /// </summary>
    public int[] DISTANCE_COINS_DELIMER = new int[] {20, 8, 5, 3};

    public LevelGenerator generator;
    public GUILogic guiLogic;

    public CarController car;
    public PlayerController player;

    public event OnRevive reviveEvent;

    /// <summary>
    /// Set by an ordinary revive and left unset by a double-revive skill revive; once set,
    /// CheckRevive stops offering the menu unless double revive is active.
    /// </summary>
    private bool isRevived;

    public bool carDead;
    public bool playerDead;
    public bool reviveShowed;

    /// <summary>
    /// Guards player_OnDie so coins are banked and statistics counted only once per run; Init
    /// clears it.
    /// </summary>
    private bool diedAlready;

    private bool _canRevive = true;
    /// <summary>
    /// Total that revive purchases took out of distance coins; Update subtracts it from each
    /// recomputed distanceCoins value, and SetupNextLevel resets it after folding the net value
    /// into cachedDistanceMoney.
    /// </summary>
    private int _prevDistanceCoins;

    [SerializeField] private int _collectedCoins;
    [SerializeField] private int _enemmyKilledCoins;
    [SerializeField] private int _distanceCoins;
    [SerializeField] private int _allCoins;
    /// <summary>
    /// Candies picked up this run; SendMoneyToBank adds them to the saved candy count.
    /// </summary>
    private int candyOnLevel;

    private float _finishPosition;

    /// <summary>
    /// The _distanceError fields hold back the GUI distance after a level change until the
    /// recomputed distance catches up with _distanceErrorStart; _distanceErrorOffset grows by 80 on
    /// each level change and is subtracted from both displayed distance and progress.
    /// </summary>
    private float _distanceErrorLength;
    private bool _distanceErrorFixed;
    private float _distanceErrorStart;
    private float _distanceErrorOffset;

    /// <summary>
    /// X position at the last car entry or exit; on-foot distance is measured from it for
    /// statistics and one achievement counter.
    /// </summary>
    private float previousInOutPlayerPosition;
    private bool playerInHouse;

    public bool isMainBoss;

    private Transform carTransform;
    /// <summary>
    /// GUI input callbacks built by InitGUI; they stay no-op lambdas when there is no player or
    /// car.
    /// </summary>
    private System.Action onFire, onJump, offFire, onSkill;

    /// <summary>
    /// Copy of startPos taken in InitCar; used for displayed distance and progress, while startPos
    /// is used for distance coins.
    /// </summary>
    private Vector3 realStartPos;
    public bool portalIsActive;

    /// <summary>
    /// Last displayed distance, stored only on frames where the distance error is fixed;
    /// player_OnDie compares it with the best distance.
    /// </summary>
    private int dist;

    /// <summary>
    /// Starts as an empty lambda so player_OnDie can invoke it without a null check; other code may
    /// add handlers to it.
    /// </summary>
    public static System.Action playerOnDie = () => { };

    public bool PausesNotNeedREVIVE;

    public bool canSpawnBoosters = true;
    public bool isGameCompleted;

    /// <summary>
    /// Multiplier on distance and enemy coins; CheckMoneyCoof sets 1 on the newest unlocked level
    /// and 0.4 on replays of lower levels.
    /// </summary>
    public float moneyRecieveCoof = 1f;

    public static string lastCandyColor = "red";

    private int _currentLevel = 1;
    private bool playerIsInCar = true;
    private float finishPosition = 1000f;

    /// <summary>
    /// Lazily found with FindObjectOfType on first access; OnEnable also assigns it, and OnDisable
    /// clears it so the next access searches again.
    /// </summary>
    public static RaceLogic instance {
        get {
            if (p_instance == null) {
                p_instance = FindObjectOfType<RaceLogic>();
            }

            return p_instance;
        }
    }

    public bool canRevive {
        get { return _canRevive; }
        set { _canRevive = value; }
    }

    public int collectedCoins {
        get { return _collectedCoins; }
        // Only an increase refreshes the total and GUI; a decrease leaves allCoins unchanged until
        // it is next recomputed, which BuyRevive does by assigning it at the end.
        set {
            int previous = _collectedCoins;
            _collectedCoins = value;
            if (value > previous) {
                allCoins += value - previous;
            }
        }
    }

    public int enemyKilledCoins {
        get { return _enemmyKilledCoins; }
        set {
            int previous = _enemmyKilledCoins;
            _enemmyKilledCoins = value;
            if (value > previous) {
                allCoins += value - previous;
            }
        }
    }

    public int distanceCoins {
        get { return _distanceCoins; }
        set {
            int previous = _distanceCoins;
            _distanceCoins = value;
            if (value > previous) {
                allCoins += value - previous;
            }
        }
    }

    public int allCoins {
        get { return _allCoins; }
        // The assigned value is ignored: the total is always rebuilt from the three counters and
        // pushed to the GUI through p_instance, so p_instance must already be set.
        set {
            _allCoins = distanceCoins + enemyKilledCoins + collectedCoins;

            p_instance.guiLogic.SetCurrencyValue(_allCoins);
        }
    }

    public bool IsPlayerInHouse {
        get { return playerInHouse; }
    }

    public void OnPlayerHouseState(bool RunIn)
    {
        playerInHouse = RunIn;
    }

    /// <summary>
    /// True once the player has died or the game has finished or ended, since all three paths set
    /// playerDead.
    /// </summary>
    public bool RaceIsFinished {
        get { return instance.playerDead; }
    }

    private Vector2 startPos = Vector2.zero;

    /// <summary>
    /// Must run before gameplay: it resets per-run flags, picks car or placeholder and GUI or
    /// direct race state, then enables the component. With useCar false, a bare object with touch
    /// movement, a box collider and the "Car" layer stands in, and the camera follows it because
    /// player stays null.
    /// </summary>
    public static void Init(float x, bool useCar = true, bool useGUI = true)
    {
        instance.isGameCompleted = false;
        levelsToTrack.Clear();
        GAME_STARTED = false;
        instance._prevDistanceCoins = 0;
        instance.diedAlready = false;
        boughtMagnet = false;
        boughtTripleRockets = false;
        Game.OnStateChange(Game.gameState.Trip);

        instance._finishPosition = x;
        Transform carPlace = null;
        if (useCar) {
            instance.InitCar();
        } else {
            GameObject carEmpty = new GameObject("Car (Empty)");
            InputTouchMoveFromCenter iTouch = carEmpty.AddComponent<InputTouchMoveFromCenter>();
            iTouch.speed = 100;
            carEmpty.AddComponent<BoxCollider2D>();
            carEmpty.layer = LayerMask.NameToLayer("Car");
            carPlace = carEmpty.transform;
        }

        if (useGUI) {
            instance.InitGUI();
        } else {
            Game.OnStateChange(Game.gameState.Race);
        }

        if (instance.player != null) {
            CarFollow.instance.StartFollow(instance.player.transform);
        } else {
            CarFollow.instance.StartFollow(carPlace);
        }

        // Enabling after InitCar means that, if the component was disabled, OnEnable subscribes to
        // the freshly created car and player.
        instance.enabled = true;
        SkillsManager.instance.Init();
        BoostersManager.Init();

        InGameAchievementsManager.Instance.SetupSingleRunAchievementsOnLevelStart();

        instance.candiesCollected = 0;
        instance.tmpDistance = 0;
        // Only the final character of activeLevel is parsed, so "Level3" gives 3.
        var levelNumber = int.Parse(Progress.game.activeLevel[Progress.game.activeLevel.Length - 1].ToString());
        instance._currentLevel = levelNumber;
        // The first level needs no distance hold, so the display is live from the start.
        instance._distanceErrorFixed = true;
        instance._distanceErrorOffset = 0;
        instance.ShowStartShout();
        instance.CheckMoneyCoof();
        AdvertWrapper.loadAd(-1);
    }

    /// <summary>
    /// Counts levels whose unlocked flag is true. Example: with 3 unlocked levels, level 3 earns at
    /// rate 1 and level 2 at 0.4.
    /// </summary>
    private void CheckMoneyCoof()
    {
        var unlockedLevels = Progress.game.gameLevels.list.FindAll(item => item.value).Count;
        if (unlockedLevels <= _currentLevel) {
            moneyRecieveCoof = 1f;
        } else {
            moneyRecieveCoof = 0.4f;
        }
    }

    private void ShowStartShout()
    {
        StartCoroutine(StartShout());
    }

    private IEnumerator StartShout()
    {
        // Waits 1.5 s so the start shout plays after the race has begun; it is skipped if no
        // player exists by then.
        yield return new WaitForSeconds(1.5f);
        if (RaceLogic.instance.player) {
            RaceLogic.instance.player.ShowShout(BobShouts.ShoutEvent.Start);
        }
    }

    private void InitGUI()
    {
        // Defaults keep guiLogic.Init receiving non-null delegates and a 1000 finish position when
        // there is no car or player.
        carTransform = null;
        finishPosition = 1000f;
        onFire = () => { };
        offFire = () => { };
        onJump = () => { };
        onSkill = () => { };
        if (player != null && car != null) {
            carTransform = player.transform;
            finishPosition = instance._finishPosition;
            // Fire always reaches the car; on foot it also sets the player's shooting flag, which
            // offFire clears again.
            onFire = () => {
                         car.Fire();
                         if (!player.IsInCar)
                         {
                             player.isShooting = true;
                         }
            };
            offFire = () => {
                          if (!player.IsInCar) {
                              player.isShooting = false;
                          }
            };
            onJump = () => {
                         car.Jump(true);
                         player.Jump();
            };
            onSkill = () => { SkillsManager.instance.MakeSkill(Progress.Player.activeBobSuit); };
        }

        var levelNumber = int.Parse(Progress.game.activeLevel[Progress.game.activeLevel.Length - 1].ToString());
        instance._currentLevel = levelNumber;
        StartCoroutine(guiLogic.Init(carTransform, finishPosition, onFire, offFire, onJump, onSkill, _currentLevel));
    }

    /// <summary>
    /// Maps the active car name to the resource index used for "Car_N"; a test level returns its
    /// configured index, and an unknown name returns -1.
    /// </summary>
    public int GetCarNumberByName()
    {
        if (Entrance.isTestLevel)
        {
            return Entrance.testCarIndex;
        }

        var carName = Progress.game.activeBobCar;
        switch (carName) {
            case "Alligator":
                return 0;
            case "Anihilator":
                return 1;
            case "Bike":
                return 2;
            case "DarkFury":
                return 3;
            case "UltraRaptor":
                return 4;
        }

        return -1;
    }

    private void InitCar()
    {
        var carNumber = GetCarNumberByName();
        // A car already assigned in the scene is reused and only re-initialised; otherwise it is
        // loaded by index and the player is taken from its children.
        if (car == null) {
            car = (Instantiate(Resources.Load("Car_" + carNumber) as GameObject)).GetComponent<CarController>();
            player = car.GetComponentInChildren<PlayerController>();
            // Placement: outside the endless scene, Level1 starts at the origin and other levels
            // at the generator start plus (80, 10); the endless scene starts at x 15000.
            car.transform.position = Game.CurrentScene != Game.Scene.TripEndless ?
                (Progress.game.activeLevel == "Level1") ? Vector2.zero : generator.startDX + new Vector2(80, 10) :
                Vector2.right * 15000;
        }

        car.Init(carNumber);
        startPos = player.transform.position;

        realStartPos = startPos;
    }

    /// <summary>
    /// Every subscription here has a matching removal in OnDisable; the car and player must be
    /// assigned before the component is enabled for them to be wired.
    /// </summary>
    private void OnEnable()
    {
        p_instance = this;
        if (player != null) {
            player.OnHeathChanged += player_OnHeathChanged;
            player.OnInCar += car_In;
            player.OnOutCar += car_Out;
            player.OnDie += player_OnDie;
            player.OnWeaponChanged += player_OnWeaponChanged;
        }

        if (car != null) {
            car.OnDie += car_OnDie;
            car.OnShoot += car_OnShoot;
            car.OnHeathChanged += car_OnHeathChanged;
            car.OnRefreshChanged += car_OnRefreshChanged;
            car.OnBerserkerChanged += car_OnBerserkerChanged;
            car.OnTurboChanged += car_OnTurboChanged;
            car.OnRepairChanged += car_OnRepairChanged;
            car.OnWeaponChanged += car_OnWeaponChanged;
        }
    }

    private void OnDisable()
    {
        if (player != null) {
            player.OnHeathChanged -= player_OnHeathChanged;
            player.OnInCar -= car_In;
            player.OnOutCar -= car_Out;
            player.OnDie -= player_OnDie;
            player.OnWeaponChanged -= player_OnWeaponChanged;
        }

        if (car != null) {
            car.OnDie -= car_OnDie;
            car.OnShoot -= car_OnShoot;
            car.OnHeathChanged -= car_OnHeathChanged;
            car.OnRefreshChanged -= car_OnRefreshChanged;
            car.OnBerserkerChanged -= car_OnBerserkerChanged;
            car.OnTurboChanged -= car_OnTurboChanged;
            car.OnRepairChanged -= car_OnRepairChanged;
            car.OnWeaponChanged -= car_OnWeaponChanged;
            // The singleton reference is cleared only inside the car branch, so it stays set when
            // no car is assigned.
            p_instance = null;
        }
    }

    /// <summary>
    /// Offers a revive only while the car is dead and the player still alive, granting 3 s of
    /// immortality and passing the current coin total to the menu. A menu already shown is hidden
    /// once canRevive has been turned off.
    /// </summary>
    public void CheckRevive()
    {
        if ((!isRevived && canRevive) || SkillsManager.IsDoubleReviveActive)
        {
            if (carDead && !playerDead)
            {
                player.BecomeImmortal(3.0f);
                guiLogic.SetReviveMenu(allCoins);
                reviveShowed = true;
            }
        }

        if (!canRevive && reviveShowed)
        {
            guiLogic.SetReviveMenu(false, 0);
            reviveShowed = false;
        }
    }

    /// <summary>
    /// Fires reviveEvent, restores the player and hides the menu. A double-revive skill is consumed
    /// here instead of setting isRevived, so one ordinary revive is still available afterwards.
    /// </summary>
    public void SetRevive()
    {
        if (reviveEvent != null)
        {
            reviveEvent();
        }

        Audio.Stop();
        Pool.Animate(Pool.Name(Pool.Objects.helicopter), player.transform.position);

        player.gameObject.SetActive(true);
        player.Revive();
        guiLogic.SetReviveMenu(false, 0);

        Audio.PlayAction(Audio.Action.OnUseRevive);

        carDead = false;
        if (SkillsManager.IsDoubleReviveActive)
        {
            guiLogic.ResetRevive();
            SkillsManager.IsDoubleReviveActive = false;
        }
        else
        {
            isRevived = true;
        }
    }

    /// <summary>
    /// Takes the cost from enemy coins, then collected, then distance coins, then saved currency.
    /// Example: enemy 10, collected 5, distance 20, cost 30: enemy becomes -20, collected -15,
    /// _prevDistanceCoins 15, distance 5, total 5.
    /// </summary>
    public void BuyRevive(int moneySpent)
    {
        enemyKilledCoins -= moneySpent;

        if (enemyKilledCoins < 0) {
            collectedCoins += enemyKilledCoins;
            enemyKilledCoins = 0;
        }

        if (collectedCoins < 0) {
            _prevDistanceCoins -= collectedCoins;
            distanceCoins += collectedCoins;
            collectedCoins = 0;
        }

        if (distanceCoins < 0) {
            // The shortfall is paid from the saved currency, so it is not kept in the amount Update
            // subtracts from recomputed distance coins.
            _prevDistanceCoins += distanceCoins;
            Progress.game.currency += distanceCoins;
            distanceCoins = 0;
        }

        allCoins = enemyKilledCoins + collectedCoins + distanceCoins;
        // _prevDistanceCoins now holds all that revives took from distance coins, and Update
        // subtracts it from its recomputed value.
    }

    /// <summary>
    /// Rearm progress from the player reaches the GUI only while on foot; in the car,
    /// car_OnWeaponChanged drives it.
    /// </summary>
    private void player_OnWeaponChanged(float value)
    {
        if (!playerIsInCar)
        {
            IGUIControllsMessenger.OnRearmChanged(value);
        }
    }
    private void car_OnWeaponChanged(float value)
    {
        IGUIControllsMessenger.OnRearmChanged(value);
    }

    /// <summary>
    /// Resets rearm and health display, then on a main boss kills the player outright; elsewhere it
    /// may offer a revive.
    /// </summary>
    private void car_OnDie()
    {
        IGUIControllsMessenger.OnRearmChanged(1);
        guiLogic.SetHealthValue(100, false);
        carDead = true;
        if (!isMainBoss) {
            CheckRevive();
        } else {
            player.Death();
        }
    }

    public void Update()
    {
        // The J key switches the active level to Level1 and the K key runs the level-finished
        // sequence.
        if (Input.GetKeyDown(KeyCode.J))
        {
            Progress.game.activeLevel = "Level1";
        }
        if (Input.GetKeyDown(KeyCode.K))
        {
            OnLevelFinished();
        }

        // Nothing below runs until a player exists, which keeps the distance and coin math off
        // while only a placeholder car is used.
        if (!player)
        {
            return;
        }

        int levelDistance;

        var playerPos = player.transform.position;
        // Displayed distance: distance from realStartPos without bonus and loop sections, shifted
        // back by realStartPos.x and reduced by the accumulated level-change offset.
        levelDistance = (int)(LevelGenerator.DistanceWithoutBonusAndLoop(playerPos.x - realStartPos.x) + realStartPos.x - _distanceErrorOffset);

        // The flag is captured before it may flip, so the frame that fixes the error still leaves
        // the GUI unchanged and updates resume next frame.
        var tmpFixer = _distanceErrorFixed;
        if (!_distanceErrorFixed) {
            _distanceErrorLength = levelDistance - _distanceErrorStart;
            if (_distanceErrorLength >= 0) {
                _distanceErrorFixed = true;
            }
        }

        int distanceMeterScore;

        var playerPos2 = player.transform.position;
        // Progress restarts each level because tmpDistance holds the distance covered at the last
        // level change; the int divided by float _finishPosition gives a fraction, for example 250
        // over 1000 gives 0.25.
        distanceMeterScore = (int)(LevelGenerator.DistanceWithoutBonusAndLoop(playerPos2.x - realStartPos.x) - tmpDistance - _distanceErrorOffset);
        float gameProgressPercent = distanceMeterScore / _finishPosition;


        if (tmpFixer) {
            dist = levelDistance;
            guiLogic.SetDistanceValue(levelDistance);
            guiLogic.SetGameProgressValue(gameProgressPercent);
        }


        if (player != null) {
            // Example: on level 1 with rate 1, 200 m past startPos and no earlier levels gives 200
            // / 20 = 10 coins; the cached money from earlier levels is added and revive purchases
            // are subtracted on the next line.
            distanceCoins = (int)(moneyRecieveCoof * (LevelGenerator.DistanceWithoutBonusAndLoop(player.transform.position.x - startPos.x) - tmpDistance) / DISTANCE_COINS_DELIMER[_currentLevel - 1]) + cachedDistanceMoney;
            distanceCoins -= _prevDistanceCoins;
        }

        InGameAchievementsManager.Instance.UpdateConditionalAchievements(player.transform.position.x);
    }

    /// <summary>
    /// Distance coins earned on previous levels of this run, captured by SetupNextLevel so the
    /// recomputation above keeps them.
    /// </summary>
    private int cachedDistanceMoney = 0;

    /// <summary>
    /// Banks money before the result window appears and counts the run; on-foot distance is added
    /// only when the player died outside the car.
    /// </summary>
    private void player_OnDie()
    {
        if (diedAlready) {
            return;
        }

        Progress.statistics.daysOnBoss++;

        SendMoneyToBank();
        playerOnDie();

        if (Progress.statistics.days <= 1)
        {
            Progress.game.boostRevive = 0;
        }

        diedAlready = true;
        IGUIControllsMessenger.OnRearmChanged(0);
        guiLogic.SetPauseBtnDisable();
        guiLogic.SetReviveMenu(false, 0);
        guiLogic.IsPlayerDie = true;

        if (!playerIsInCar) {
            Progress.statistics.distanceRun += (int)(player.transform.position.x - previousInOutPlayerPosition);
        }

        // The achievement at index 10 counts candies in Collect, and the one at index 11 here gets
        // the distance since the last car entry or exit; only the first matching active slot is
        // credited.
        if (Progress.achievements.CurrentAchName1 == AchievementsNew_Config.instance.Achievs[11].Name) {
            Progress.achievements.CounterAch1 += (int)(player.transform.position.x - previousInOutPlayerPosition);
        } else if (Progress.achievements.CurrentAchName2 == AchievementsNew_Config.instance.Achievs[11].Name) {
            Progress.achievements.CounterAch2 += (int)(player.transform.position.x - previousInOutPlayerPosition);
        } else if (Progress.achievements.CurrentAchName3 == AchievementsNew_Config.instance.Achievs[11].Name) {
            Progress.achievements.CounterAch3 += (int)(player.transform.position.x - previousInOutPlayerPosition);
        }
        Progress.statistics.distanceMaxReachedPrevious = Progress.statistics.distanceMaxReached;
        var distance = dist;
        // Reaching or tying the best distance plays death animation 1, otherwise 0.
        if (distance >= Progress.statistics.distanceMaxReached) {
            Progress.statistics.distanceMaxReached = distance;
            player.DeathAnim(1);
        } else {
            player.DeathAnim(0);
        }



        guiLogic.SetGameResultWindow(enemyKilledCoins, distanceCoins, collectedCoins, Game.CurrentScene == Game.Scene.TripEndless, 2.5f);

        Progress.statistics.deathsCount++; 
        playerDead = true;

        int distanceMeterScore = (int)(LevelGenerator.DistanceWithoutBonusAndLoop(player.transform.position.x - realStartPos.x) - tmpDistance);
        float gameProgressPercent = distanceMeterScore / _finishPosition;

        CheckDistancePercent(gameProgressPercent);

        // The leaderboard score is cumulative: each run adds its total coins before submitting.
        Progress.statistics.highscoreLeaderboard += enemyKilledCoins + distanceCoins + collectedCoins;
        GameCenterWrapper.SaveGameSave();
        GameCenterWrapper.LeaderboardHighscoreSubmit(Progress.statistics.highscoreLeaderboard);

        // Lets the boosters manager spawn a revive pickup again.
        BoostersManager.instance._canSpawnRevive = true;
    }

    private void car_OnShoot()
    {
    }

    /// <summary>
    /// Closes an on-foot segment: its distance goes into distanceRun, the mark moves to the current
    /// x, and the camera zoom factor switches to the in-car value of 30.
    /// </summary>
    public void car_In()
    {
        IGUIControllsMessenger.OnWeaponChangedAct(true);

        car.HealthChanged();

        playerIsInCar = true;

        Progress.statistics.distanceRun += (int)(player.transform.position.x - previousInOutPlayerPosition);
        previousInOutPlayerPosition = player.transform.position.x;

        CarFollow.instance.zoom.ZoomOnSpeed = 30f;

        player.GetComponent<Shadow>().ForceHideShadow();

        // The waiting callback runs once and is cleared, so a later car entry does not repeat it.
        if (_onCarRevived != null) {
            _onCarRevived.Invoke();
            _onCarRevived = null;
        }
    }

    private void car_OnHeathChanged(float value)
    {
        guiLogic.SetHealthValue(value);
    }

    private void car_OnRefreshChanged(float value)
    {
        guiLogic.SetRefreshValue(value);
    }

    private void car_OnBerserkerChanged(float value, bool firstTime)
    {
        guiLogic.SetBerserkerValue(value, firstTime);
    }

    private void car_OnTurboChanged(float value, bool firstTime)
    {
        guiLogic.SetTurboValue(value, firstTime);
    }

    private void car_OnRepairChanged(float value, bool firstTime)
    {
        guiLogic.SetRepairValue(value, firstTime);
    }

    /// <summary>
    /// Starts an on-foot segment at the current x; car_In or the death and end paths measure from
    /// this mark.
    /// </summary>
    private void car_Out()
    {
        IGUIControllsMessenger.OnWeaponChangedAct(false);

        player.HealthChanged();

        playerIsInCar = false;
        previousInOutPlayerPosition = player.transform.position.x;

        CarFollow.instance.zoom.ZoomOnSpeed = 26f;

        player.GetComponent<Shadow>().ForceShowShadow();
    }

    private void player_OnHeathChanged(float value)
    {
        guiLogic.SetHealthValue(value, false);
    }



    /// <summary>
    /// Level4 finish path: banks coins, updates the best distance from absolute x and starts the
    /// ending coroutine. It saves progress before submitting the score and then records the level
    /// percentage.
    /// </summary>
    private void FinishGame()
    {
        guiLogic.SetReviveMenu(false, 0);
        guiLogic.IsPlayerDie = true;
        // Candy is added inside SendMoneyToBank.
        SendMoneyToBank();

        Progress.statistics.distanceMaxReachedPrevious = Progress.statistics.distanceMaxReached;
        var levelDistance = (int)LevelGenerator.DistanceWithoutBonusAndLoop(player.transform.position.x);
        if (levelDistance > Progress.statistics.distanceMaxReached) {
            Progress.statistics.distanceMaxReached = levelDistance;
        }
        StartCoroutine(GameEndingCycle());
        playerDead = true;

        Progress.statistics.highscoreLeaderboard += enemyKilledCoins + distanceCoins + collectedCoins;
        ProgressBase<Progress>.Save();
        GameCenterWrapper.LeaderboardHighscoreSubmit(Progress.statistics.highscoreLeaderboard);

        int distanceMeterScore = (int)(LevelGenerator.DistanceWithoutBonusAndLoop(player.transform.position.x - realStartPos.x) - tmpDistance);
        float gameProgressPercent = distanceMeterScore / _finishPosition;
        CheckDistancePercent(gameProgressPercent, true);
    }

    public void ShowFinishWindowOnGameFinished()
    {
        isGameCompleted = true;
        guiLogic.SetGameResultWindow(enemyKilledCoins, distanceCoins, collectedCoins, Game.CurrentScene == Game.Scene.TripEndless, 0.5f);
    }

    #region Corutines

    /// <summary>
    /// Stops and disables the car before the player's finish sequence, then waits for that sequence
    /// to complete.
    /// </summary>
    private IEnumerator GameEndingCycle()
    {
        car.Break(true);
        car.Enabled = false;
        player.FinishGame();

        yield return StartCoroutine(player.FinishGameCycle());
    }

    /// <summary>
    /// Trip ending path: like FinishGame but it also counts the last on-foot segment, marks the
    /// trip ended before saving, and loads the final comics after a delay.
    /// </summary>
    public void EndGame()
    {
        guiLogic.SetReviveMenu(false, 0);
        guiLogic.IsPlayerDie = true;
        SendMoneyToBank();

        if (!playerIsInCar) {
            Progress.statistics.distanceRun += (int)(player.transform.position.x - previousInOutPlayerPosition);
        }

        Progress.statistics.distanceMaxReachedPrevious = Progress.statistics.distanceMaxReached;
        var levelDistance = (int)LevelGenerator.DistanceWithoutBonusAndLoop(player.transform.position.x);
        if (levelDistance > Progress.statistics.distanceMaxReached) {
            Progress.statistics.distanceMaxReached = levelDistance;
        }

        StartCoroutine(EndEvents());
        playerDead = true;

        Progress.statistics.highscoreLeaderboard += enemyKilledCoins + distanceCoins + collectedCoins;
        GameCenterWrapper.LeaderboardHighscoreSubmit(Progress.statistics.highscoreLeaderboard);
        Progress.game.tripIsEnded = true;
        ProgressBase<Progress>.Save();

        int distanceMeterScore = (int)(LevelGenerator.DistanceWithoutBonusAndLoop(player.transform.position.x - realStartPos.x) - tmpDistance);
        float gameProgressPercent = distanceMeterScore / _finishPosition;
        CheckDistancePercent(gameProgressPercent, true);
    }

    /// <summary>
    /// The best percentage is recorded only on the highest unlocked level; it is clamped to at most
    /// 0.999. Example: level 3 with 3 unlocked levels and 0.6 against a stored 0.4 stores 0.6.
    /// </summary>
    private void CheckDistancePercent(float percent, bool win = false)
    {
        Progress.game.totalDistance = Progress.statistics.distanceMaxReached;

        var levelNumber = int.Parse(Progress.game.activeLevel[Progress.game.activeLevel.Length - 1].ToString());
        int level = levelNumber;
        // Counts shop levels whose unlocked flag is set, used as the index of the highest
        // reachable level.
        int gameMaxDistance = ShopManager.instance.levels.Count(delegate(ShopManager.Item level1) {
            bool value = Progress.game.gameLevels[level1.name];
            return value;
        });

        if (level == gameMaxDistance && percent > Progress.statistics.maxDistancePercentOnLevel) {
            Progress.statistics.maxDistancePercentOnLevel = Mathf.Clamp(percent, 0, 0.999f);
        }
    }

    public void ShowEndGame()
    {
        guiLogic.SetGameResultWindow(enemyKilledCoins, distanceCoins, collectedCoins, Game.CurrentScene == Game.Scene.TripEndless);
    }

    private IEnumerator EndEvents()
    {
        CarFollow.instance.Stop();
        // The 3 s wait before switching state and additively loading the FinalComics scene.
        yield return new WaitForSeconds(3.0f);
        Game.OnStateChange(Game.gameState.FinalComics);
        Application.LoadLevelAdditive("FinalComics");
    }

    #endregion

    /// <summary>
    /// Static entry for pickups and kills, routed through p_instance, so it must be set. Collected
    /// coins are doubled by the skill but not scaled by moneyRecieveCoof; enemy coins are, and then
    /// truncated: 5 coins, doubled, at 0.4 give (int)4.0 = 4.
    /// </summary>
    public static void Collect(CollectibleItem.Type cType, int cAmount)
    {
        switch (cType) {
            case CollectibleItem.Type.Coins:
                p_instance.collectedCoins += cAmount * (SkillsManager.IsDoubleCoinsActive ? 2 : 1);
                Audio.PlayAction(Audio.Action.OnCollectCoin);
                Progress.achievements.Magnat.IncreaseCounter(cAmount);
                break;
            case CollectibleItem.Type.EnemyCoins:
                p_instance.enemyKilledCoins += (int)(cAmount * (SkillsManager.IsDoubleCoinsActive ? 2 : 1) * instance.moneyRecieveCoof);
                if (p_instance.IsPlayerInHouse)
                {
                    Progress.statistics.killsInHouse++;
                }
                break;
            case CollectibleItem.Type.RefreshHealth:
                Audio.PlayAction(Audio.Action.OnGamePlayBoosters);
                // Boosters show their GUI effect at the player's position, add a charge to the car
                // and apply the effect at once.
                p_instance.guiLogic.SetRepair(p_instance.player.transform.position);
                p_instance.car.RestoreCharge++;
                p_instance.car.RestoreHealth();
                break;
            case CollectibleItem.Type.Berserker:
                Audio.PlayAction(Audio.Action.OnGamePlayBoostersBerserk);
                p_instance.guiLogic.SetBerserk(p_instance.player.transform.position);
                p_instance.car.BerserkerCharge++;
                p_instance.car.Berserker();
                break;
            case CollectibleItem.Type.Candy:
                p_instance.guiLogic.SetCoin(p_instance.player.transform.position, lastCandyColor);
                Audio.PlayAction(Audio.Action.OnCandy_Pickup);
                // candyOnLevel is what gets banked; candiesCollected is a separate run count that
                // Init resets.
                p_instance.candyOnLevel++;
                p_instance.candiesCollected++;
                Progress.achievements.Confectioner.IncreaseCounter(1f);

                if (Progress.achievements.CurrentAchName1 == AchievementsNew_Config.instance.Achievs[10].Name) {
                    Progress.achievements.CounterAch1++;
                } else if (Progress.achievements.CurrentAchName2 == AchievementsNew_Config.instance.Achievs[10].Name) {
                    Progress.achievements.CounterAch2++;
                } else if (Progress.achievements.CurrentAchName3 == AchievementsNew_Config.instance.Achievs[10].Name) {
                    Progress.achievements.CounterAch3++;
                }
                break;
            case CollectibleItem.Type.TripleRocket:
                p_instance.car.TripleRockets();
                break;
            case CollectibleItem.Type.Turbo:
                Audio.PlayAction(Audio.Action.OnGamePlayBoosters);
                p_instance.guiLogic.SetTurbo(p_instance.player.transform.position);
                p_instance.car.TurboCharge++;
                p_instance.car.TurboBonus(false);
                break;
            case CollectibleItem.Type.Flaffy:
                p_instance.car.Break(true);
                break;
            case CollectibleItem.Type.Revive:
                Progress.game.boostRevive++;
                BoostersManager.instance.playerTookRevive = true;
                break;
        }
    }

    public void OnSkillUsed(string type)
    {
        guiLogic.SetSkillBar(1, type);
    }

    public void UpdateSkillTime(float f, string type)
    {
        guiLogic.SetSkillBar(f, type, false);
    }

    public static List<string> levelsToTrack = new List<string>();

    /// <summary>
    /// Sends one analytics event and one tracking call per entry of levelsToTrack, so a level added
    /// twice is reported twice; Init clears the list.
    /// </summary>
    public static void TrackLevelComplete()
    {
        var levelNumber = int.Parse(Progress.game.activeLevel[Progress.game.activeLevel.Length - 1].ToString());
        Debug.Log(levelNumber);
        foreach (var level in levelsToTrack) {
            switch (level) {
                case "Level1":
                    AnalyticsManager.Log_Event("result_level", "win_level1", string.Format("day - {0}", Progress.statistics.days));
                    AdjustSpilWrapper.TrackLevelComplete_1();
                    break;
                case "Level2":
                    AnalyticsManager.Log_Event("result_level", "win_level2", string.Format("day - {0}", Progress.statistics.days));
                    AdjustSpilWrapper.TrackLevelComplete_2();
                    break;
                case "Level3":
                    AnalyticsManager.Log_Event("result_level", "win_level3", string.Format("day - {0}", Progress.statistics.days));
                    AdjustSpilWrapper.TrackLevelComplete_3();
                    break;
                case "Level4":
                    AnalyticsManager.Log_Event("result_level", "win_level4", string.Format("day - {0}", Progress.statistics.days));
                    AdjustSpilWrapper.TrackLevelComplete_4();
                    break;
            }
        }
    }

    /// <summary>
    /// Records the level for tracking, then waits for the location-change animation to set up the
    /// next level.
    /// </summary>
    public void OnLevelFinished()
    {
        levelsToTrack.Add(Progress.game.activeLevel);
        StartCoroutine(WaitForPattern());
    }

    private IEnumerator WaitForPattern()
    {
        // Level4 finishes the game in the same frame; other levels wait one frame. Both then
        // subscribe to the location-change animation events.
        if (Progress.game.activeLevel == "Level4")
            FinishGame();
        else {
            yield return 0;
        }

        ChangeLocationEffects.OnLevelFinished();
        // Both handlers remove themselves when invoked, making each subscription one-shot.
        ChangeLocationEffects.OnChangeLocationAnimationStarted += SetupNextLevel;
        ChangeLocationEffects.OnChangeLocationAnimationFinished += OnChangeLocationEnded;
    }

    private void OnChangeLocationEnded()
    {
        ChangeLocationEffects.OnChangeLocationAnimationFinished -= OnChangeLocationEnded;
    }

    private float tmpDistance;

    /// <summary>
    /// Captures the distance and distance coins earned so far, so the next level's progress starts
    /// near zero while money continues. Splitting on the characters of "Level" leaves the number
    /// last: "Level2" gives 2, and Level4 wraps to 0, so the next level is Level1.
    /// </summary>
    public void SetupNextLevel()
    {
        ChangeLocationEffects.OnChangeLocationAnimationStarted -= SetupNextLevel;

        string[] levelString = Progress.game.activeLevel.Split("Level".ToCharArray());

        if (player) {
            tmpDistance = (int)LevelGenerator.DistanceWithoutBonusAndLoop(player.transform.position.x - realStartPos.x);
        }

        // Called before resetting _prevDistanceCoins; the stored value is already net of revive
        // purchases, so they are not subtracted twice.
        cachedDistanceMoney = this.distanceCoins;
        _prevDistanceCoins = 0;
        this.prevLevelPosX = Mathf.Abs(player.transform.position.x - startPos.x + 50);

        int levelIndex = int.Parse(levelString[levelString.Length - 1]);
        levelIndex %= 4;
        if (levelIndex < 4) {
            LoadNextLevel(levelIndex);
        }
    }

    private float prevLevelPosX;

    /// <summary>
    /// Takes the level number just finished and moves to the next: 2 becomes "Level3". A level
    /// reached for the first time is unlocked and its best percentage reset.
    /// </summary>
    void LoadNextLevel(int currentLevel)
    {
        currentLevel++;

        if (generator.currentLevel != currentLevel) {
            generator.SetNewPatternsPack();
        }
        
        Progress.game.activeLevel = "Level" + currentLevel.ToString();
        if (!Progress.game.gameLevels[Progress.game.activeLevel]) {
            Progress.game.gameLevels[Progress.game.activeLevel] = true;
            Progress.statistics.maxDistancePercentOnLevel = 0;
        }

        car.ChangeSmokeFromWheels();
        ParallaxSystem.RemoveExistingParallax();
        ParallaxSystem.Create(Camera.main.transform, currentLevel);
        SetupGroundForLocation(currentLevel);
        SetupHUD();


        // Runs a frame of distance and coin math against the updated tmpDistance before
        // _currentLevel changes.
        Update();

        var levelNumber = int.Parse(Progress.game.activeLevel[Progress.game.activeLevel.Length - 1].ToString());
        _currentLevel = levelNumber;
        _distanceErrorLength = 0;
        // Level 1 needs no hold; other levels freeze the displayed distance until it passes the
        // distance measured here.
        _distanceErrorFixed = levelNumber == 1;
        _distanceErrorStart = (int)LevelGenerator.DistanceWithoutBonusAndLoop(player.transform.position.x - realStartPos.x);
        _distanceErrorOffset += 80;

        guiLogic.SetBestProgressMarker(_currentLevel);
        CheckMoneyCoof();
    }

    /// <summary>
    /// Finish position comes from the generator's new level, so progress fractions use the new
    /// length.
    /// </summary>
    private void SetupHUD()
    {
        _finishPosition = generator.GetLevelDistance();
        guiLogic.SetProgressBarPoints();
        guiLogic.SetFinishPoint(_finishPosition);
        guiLogic.SetOldPosition(car.transform.position.x);
        guiLogic.ShowNewWaveBar();
    }

    void SetupGroundForLocation(int location)
    {
        // Location 2 reuses the textures of location 1; every other location uses its own index.
        int l = location != 2 ? location : 1;
        Material fill = Resources.Load("Ground1") as Material;
        Material deco = Resources.Load("Ground1Deco") as Material;

        Texture fillTex = Resources.Load("ground_fill" + l) as Texture;
        Texture decoTex = Resources.Load("ground_deco" + l) as Texture;

        // Resources are loaded and their main texture set in place; a missing material throws,
        // while a texture is assigned as returned.
        if (fill) {
            fill.mainTexture = fillTex;
        } else {
            throw new Exception("Ground material fill not found");
        }
        if (deco) {
            deco.mainTexture = decoTex;
        } else {
            throw new Exception("Ground material deco not found");
        }
    }

    #region Utils

    /// <summary>
    /// Adds all three coin counters and the run's candies to saved progress; the death, finish and
    /// end paths each call it.
    /// </summary>
    public void SendMoneyToBank()
    {
        Progress.game.currency += enemyKilledCoins + distanceCoins + collectedCoins;
        Progress.game.candy += candyOnLevel;
    }

    private Action _onCarRevived;

    /// <summary>
    /// Stores one callback for car_In to run the next time the player enters the car; a second call
    /// before that replaces the first.
    /// </summary>
    public void WaitForPlayerToPickCar(System.Action onCarRevive)
    {
        _onCarRevived = onCarRevive;
    }

    public delegate void OnRevive();

    #endregion
}
