using System;
using System.Collections;
using Lorvizo.Social;
using UnityEngine;

/// <summary>
/// The race HUD's logic: RaceLogic reports the race to it, it drives the GUIView, and it answers the
/// view's buttons. Before the start it offers the boosters; Go closes that menu, and once the
/// teleport flash has set the Race state the car and Bob are switched on.
/// </summary>
public class GUILogic : MonoBehaviour, IGUIController
{
    [SerializeField] private GUIView _view;
    [SerializeField] private IGUIContainer _container;

    [HideInInspector] public bool IsPlayerDie;

    private bool _boosterMenuShown;
    private int _distance;
    private float _finishPosition;
    private float _oldPosition;

    /// <summary>carTransform is null when the race has no car and Bob.</summary>
    public IEnumerator Init(Transform carTransform, float finishPosition, Action onFire, Action offFire, Action onJump, Action onSkill, int currentLevel)
    {
        IsPlayerDie = false;
        _finishPosition = finishPosition;
        Game.OnStateChange(Game.gameState.PreRace);

        _view.Init(this);
        _view.SetMusicBtn(Progress.settings.isMusic);
        _view.SetSoundBtn(Progress.settings.isSound);
        _container.interface_Controls.InitControlls(onFire, offFire, onJump, onSkill);
        _container.interface_Boosters.Init(BuyMagnet, BuyTurbo, BuyTripleRockets, RaceLogic.instance.SetRevive);
        SetBestProgressMarker(currentLevel);
        SetBoosterMenu(true);

        while (Game.currentState != Game.gameState.Race)
            yield return null;

        RaceLogic.GAME_STARTED = true;
        if (carTransform != null)
        {
            RaceLogic.instance.car.Enabled = true;
            RaceLogic.instance.player.Enabled = true;
        }
    }

    void BuyMagnet()
    {
        RaceLogic.instance.car.SetMagnet();
    }

    void BuyTurbo()
    {
        RaceLogic.instance.car.TurboBonus(true);
    }

    void BuyTripleRockets()
    {
        RaceLogic.instance.car.SetTripleRockets();
    }

    /// <summary>Closing the booster menu (once) opens the teleport and so starts the race.</summary>
    public void SetBoosterMenu(bool show)
    {
        if (!show && !_boosterMenuShown)
            return;

        _boosterMenuShown = show;
        _view.SetBoosterPanel(show);
        if (!show)
            _view.StopTeleport(true);
    }

    #region Race values
    public void SetHealthValue(float value, bool car = true)
    {
        _view.SetHealthBar(value, car);
    }

    public void SetRefreshValue(float value)
    {
        _view.SetRefreshBar(value);
    }

    public void SetBerserkerValue(float value, bool firstTime)
    {
        _view.SetBerserkerBar(value, firstTime);
    }

    public void SetTurboValue(float value, bool firstTime)
    {
        _view.SetTurboBar(value, firstTime);
    }

    public void SetRepairValue(float value, bool firstTime)
    {
        _view.SetRepairBar(value, firstTime);
    }

    public void SetCurrencyValue(int value)
    {
        _view.SetCurrencyText(value.ToString());
    }

    public void SetDistanceValue(int value)
    {
        _distance = value;
        _view.SetDistanceText(value.ToString());
    }

    public void SetGameProgressValue(float value)
    {
        _view.SetPlayerProgress(value);
    }

    public void SetFinishPoint(float position)
    {
        _finishPosition = position;
    }

    public void SetOldPosition(float position)
    {
        _oldPosition = position;
    }

    public void SetProgressBarPoints()
    {
        _view.SetProgressBarPoints();
    }

    /// <summary>The best progress is kept for the furthest location unlocked only.</summary>
    public void SetBestProgressMarker(int level)
    {
        if (level == Progress.game.gameLevels.list.FindAll(l => l.value).Count && Progress.statistics.maxDistancePercentOnLevel > 0)
            _view.SetBestThumb(Progress.statistics.maxDistancePercentOnLevel);
        else
            _view.HideBestThumb();
    }

    public void ShowNewWaveBar()
    {
        _view.ShowAfterTeleportNewWaveBar();
    }

    public void ShowAnimBoss()
    {
        _view.ShowAnimBoss();
    }

    public CoinsAnimationGUI GetCoinsAnimationGUI()
    {
        return _view.coinsAnimationGUI;
    }

    public void SetPauseBtnDisable()
    {
        _view.SetPauseBtnDisable();
    }
    #endregion

    #region Pickups and skills
    public void SetBerserk(Vector3 position)
    {
        _view.SetBerserk(position);
    }

    public void SetTurbo(Vector3 position)
    {
        _view.SetTurbo(position);
    }

    public void SetRepair(Vector3 position)
    {
        _view.SetRepair(position);
    }

    public void SetCoin(Vector3 position, string color)
    {
        _view.SetCandy(position, color);
    }

    /// <summary>A skill has started.</summary>
    public void SetSkillBar(float value, string type)
    {
        _view.SetSkillBar(value, type);
    }

    /// <summary>The running skill's time left, 1 to 0; -1 when it is over.</summary>
    public void SetSkillBar(float value, string type, bool firstTime)
    {
        _view.SetSkillGuiBar(value, type, firstTime);
    }
    #endregion

    #region Revive and result
    public void SetReviveMenu(int coins)
    {
        SetReviveMenu(true, coins);
    }

    public void SetReviveMenu(bool show, int price)
    {
        _view.SetRevivePanel(show, price);
    }

    public void ResetRevive()
    {
        _view.ResetRevive();
    }

    /// <summary>
    /// Shows the coins of the race after time seconds, with the day it was; the view's TimeEnable
    /// then shows a new best distance, sets the Finish state and may ask for a rating.
    /// </summary>
    public void SetGameResultWindow(int enemy, int distance, int collected, bool endless, float time = -1f)
    {
        _view.SetResultPanel(true, time);
        _view.StartCoroutine(_view.TimeEnable(_view.resultView.gameObject, time));
        _view.SetResultPayment(enemy, distance, collected, Progress.statistics.days, time);
        if (endless)
            _view.SetEndlessResult(Progress.statistics.distanceMaxReached);
        else
            _view.SetResultDistanceSlider(_distance - _oldPosition, _finishPosition);
    }
    #endregion

    #region Buttons
    public void OnGoClick()
    {
        SetBoosterMenu(false);
    }

    public void OnPauseClick()
    {
        if (IsPlayerDie)
            return;
        Time.timeScale = 0;
        _view.SetPausePanel(true);
        Game.OnStateChange(Game.gameState.PausedRace);
    }

    public void OnResumeClick()
    {
        Time.timeScale = 1;
        _view.SetPausePanel(false);
        Game.OnStateChange(Game.gameState.Race);
    }

    public void OnMusicClick()
    {
        Progress.settings.isMusic = !Progress.settings.isMusic;
        Audio.musicEnabled = Progress.settings.isMusic;
        _view.SetMusicBtn(Progress.settings.isMusic);
    }

    public void OnSoundClick()
    {
        Progress.settings.isSound = !Progress.settings.isSound;
        Audio.soundEnabled = Progress.settings.isSound;
        _view.SetSoundBtn(Progress.settings.isSound);
    }

    public void OnHomeClick()
    {
        Time.timeScale = 1;
        Game.LoadLevel(Game.Scene.Map);
    }

    /// <summary>A new race costs fuel like any start: the fuel animation leads to Restart.</summary>
    public void OnRestartClick()
    {
        bool paid = Game.CurrentScene == Game.Scene.TripEndless ? GameEnergy.GetFuelForEndless() : GameEnergy.GetFuelForRace();
        if (paid)
            _view.ShowAnim();
        else
            _view.ShowNoFuel();
    }

    public void Restart()
    {
        Time.timeScale = 1;
        Game.LoadLevel(Game.CurrentScene);
    }

    public void OnFuelClick()
    {
        _view.ShowGetCoinsAndFuelWindow(false);
    }

    /// <summary>Posts the distance of the race.</summary>
    public void OnShareClick()
    {
        FBLeaderboard.PostToFacebook(_distance + " m");
    }
    #endregion
}
