/*
 * Handles taps on the map screen's interface buttons. Most handlers return at once while
 * InterfacesScroller.ButtonClickIsBlocked is true, then play a sound and either switch scene
 * through the view, open a game service screen, or start a race. The coin and fuel shop, mailbox
 * and settings are loaded as additive scenes on first use, and their view or model is kept for
 * later taps. Init must supply the view before any handler touches _view. The fields
 * OnRaceClickAct, oneCLick, _mailBoxView and _settingsWindowView are static and shared by every
 * instance.
 */
using System;
using UnityEngine;
using System.Collections;

public class InterfaceControllersModel : MonoBehaviour
{
    private InterfaceControllersView _view;
    private GetCoinsAndFuelModel _getCoinsAndFuelModel;

    /// <summary>
    /// Starts as an empty lambda so invoking it never meets a null delegate. OnEnable adds
    /// OnButtonRaceClick and OnDisable removes it, so only enabled instances react to it.
    /// </summary>
    public static Action OnRaceClickAct = () => { };

    private string animButtonCollapse = "pane_colapse_01";
    private string animButtonExpand = "pane_expand_01";
    private string animButtonCollapsed = "pane_colapsed_01";
    private string animButtonExpanded = "pane_expanded_01";

    /// <summary>
    /// These are per instance, not static, so the extra Upgrades or Guns notification fires once
    /// for each instance's lifetime.
    /// </summary>
    private bool didClickOnGarageFirstTime;
    private bool didClickOnOfficeFirstTime;
    public static bool oneCLick = true;


    /// <summary>
    /// Null until LoadmailBoxView finds the view in the additively loaded mailbox scene. While it
    /// is null, the mailbox handlers load the scene instead of calling the view.
    /// </summary>
    public static mailBoxView _mailBoxView;

	public static SettingsWindowView _settingsWindowView;

    /// <summary>
    /// Records which mailbox panel LoadmailBoxView opens once loading finishes. Only mail and end
    /// open a panel; ask and defaul open nothing.
    /// </summary>
    private enum window
    {
        ask,
        mail,
        end,
        defaul
    }

    private window current = window.defaul;


    private void OnEnable()
    {
        OnRaceClickAct += OnButtonRaceClick;
    }

    private void OnDisable()
    {
        OnRaceClickAct -= OnButtonRaceClick;
    }

    public void Awake()
    {
        // Sets the game state to Map when the component wakes, which is before any Init call from
        // the view.
        Game.OnStateChange(Game.gameState.Map);
    }

    public void Init(InterfaceControllersView view)
    {
        _view = view;
    }

    public void OnButtonAchievementsClick()
    {
        AdvertWrapper.mLog("OnButtonAchievementsClick");
        // The blocked check comes before the sound, so a blocked tap makes no noise at all.
        if (InterfacesScroller.ButtonClickIsBlocked())
        {
            return;
        }
        Audio.PlayAction(global::Audio.Action.OnClick);
        GameCenterWrapper.AchievementsShow();
    }

    public void OnButtonLeaderboardClick()
    {
        AdvertWrapper.mLog("OnButtonLeaderboardClick");
        if (InterfacesScroller.ButtonClickIsBlocked())
        {
            return;
        }
        Audio.PlayAction(global::Audio.Action.OnClick);
        // When offline, the connection window is shown instead of the leaderboard. The
        // achievements handler makes no such check.
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            _view.ShowConnectionWindow(false);
            return;
        }
        GameCenterWrapper.LeaderboardUIShow();
    }

    public void OnButtonSettingsClick()
    {
        AdvertWrapper.mLog("OnButtonSettingsClick");
        if (InterfacesScroller.ButtonClickIsBlocked())
        {
            return;
        }
        Audio.PlayAction(global::Audio.Action.OnClick);
        // Shades stay hidden while the window is open. The close callback given to the settings
        // view or the coin and fuel model turns them back on.
        _view.SetShades(false);
        ShowSettings();
		
    }

    public void OnButtonAddCurrencyClick()
    {
        AdvertWrapper.mLog("OnButtonAddCurrencyClick");
        if (InterfacesScroller.ButtonClickIsBlocked())
        {
            return;
        }
        Audio.PlayAction(global::Audio.Action.OnClick);
        _view.SetShades(false);
        StartCoroutine(InitGetCoinsAndFuel());
    }

    public void OnButtonAddFuelClick()
    {
        if (InterfacesScroller.ButtonClickIsBlocked())
        {
            return;
        }
        Audio.PlayAction(global::Audio.Action.OnClick);
        _view.SetShades(false);
        StartCoroutine(InitGetCoinsAndFuel(false));
    }

    public void OnButtonMapClick()
    {
        AdvertWrapper.mLog("OnButtonMapClick");
        if (InterfacesScroller.ButtonClickIsBlocked())
        {
            return;
        }
        // If the requested scene is already open, the handler returns before OnClickBtn and the
        // notification, so the tap does nothing.
        if (_view.IsSceneOpened("Map"))
        {
            return;
        }
        _view.OnClickBtn();
        MarketNotificator.OnNotificationButtonClickAct(
            MarketNotificator.MarketNotificationButtonTypes.Map);
        Audio.PlayAction(global::Audio.Action.OnClick);
        _view.ShowMapScene();
    }

    public void OnButtonGarageClick()
    {
        if (InterfacesScroller.ButtonClickIsBlocked())
        {
            return;
        }
        if (_view.IsSceneOpened("Garage"))
        {
            return;
        }
        _view.OnClickBtn();
        MarketNotificator.OnNotificationButtonClickAct(
            MarketNotificator.MarketNotificationButtonTypes.Garage);
        // On the first garage tap of this instance, the Upgrades notification is also marked as
        // clicked.
        if (!didClickOnGarageFirstTime)
        {
            MarketNotificator.OnNotificationButtonClickAct(
                MarketNotificator.MarketNotificationButtonTypes.Upgrades);
            didClickOnGarageFirstTime = true;
        }

        Audio.PlayAction(global::Audio.Action.OnClick);
        _view.ShowGarageScene();
    }

    public void OnButtonOfficeClick()
    {
        AdvertWrapper.mLog("OnButtonOfficeClick");
        if (InterfacesScroller.ButtonClickIsBlocked())
        {
            return;
        }
        if (_view.IsSceneOpened("Office"))
        {
            return;
        }
        _view.OnClickBtn();
        MarketNotificator.OnNotificationButtonClickAct(
            MarketNotificator.MarketNotificationButtonTypes.Office);
        if (!didClickOnOfficeFirstTime)
        {
            MarketNotificator.OnNotificationButtonClickAct(
                MarketNotificator.MarketNotificationButtonTypes.Guns);
            didClickOnOfficeFirstTime = true;
        }

        Audio.PlayAction(global::Audio.Action.OnClick);

        _view.ShowOfficeScene();
    }

    public void OnButtonPlayroomClick()
    {
        if (InterfacesScroller.ButtonClickIsBlocked())
        {
            return;
        }
        if (_view.IsSceneOpened("Playroom"))
        {
            return;
        }
        _view.OnClickBtn();
        MarketNotificator.OnNotificationButtonClickAct(
            MarketNotificator.MarketNotificationButtonTypes.Playroom);
        Audio.PlayAction(global::Audio.Action.OnClick);
        
        _view.ShowPlayroomScene();
    }

    public void OnButtonRaceClick()
    {
        if (InterfacesScroller.ButtonClickIsBlocked())
        {
            return;
        }
        if (!oneCLick)
        {
            return;
        }
        // oneCLick is static and is cleared before the fuel check. On the no-fuel paths and before
        // the endless load it is reset here, and on race success LoadLevel resets it. A second race
        // click before either of these is dropped.
        oneCLick = false;
        Audio.PlayAction(global::Audio.Action.OnStartGame);
        // The day count and the save run before the fuel check, so a tap that ends in the no-fuel
        // window still adds a day.
        Progress.statistics.days++;
        GameCenterWrapper.SaveGameSave();
        _view.OnClickBtn();
        // When the trip has not ended, fuel for a normal race plays the view's animation.
        // Otherwise fuel for the endless mode loads TripEndless directly.
        if (!Progress.game.tripIsEnded)
        {
            if (GameEnergy.GetFuelForRace() == true)
            {
                _view.ShowAnim();
            }
            else
            {
                oneCLick = true;
                ShowNoFuel();
            }
        }
        else
        {
            if (GameEnergy.GetFuelForEndless() == true)
            {
                oneCLick = true;
                Game.LoadLevel(Game.Scene.TripEndless);
            }
            else
            {
                oneCLick = true;
                ShowNoFuel();
            }
        }
    }


    /// <summary>
    /// A testCarIndex of 2, 3 or 4 sets the matching test-drive flag, and any other value only
    /// marks a test level. This path skips the blocked check and oneCLick.
    /// </summary>
    public void OnButtonRaceTestClick()
    {
        Entrance.isTestLevel = true;
        if (Entrance.testCarIndex == 2)
        {
            Progress.game.testDrivebike = true;
        }
        else if (Entrance.testCarIndex == 3)
        {
            Progress.game.testDriveFury = true;
        }
        else if (Entrance.testCarIndex == 4)
        {
            Progress.game.testDriveVelociraptor = true;
        }
        Game.LoadLevel(Game.Scene.Trip);
    }

    /// <summary>
    /// Called once a normal race start goes ahead. It re-arms oneCLick before leaving for the Trip
    /// scene.
    /// </summary>
    public void LoadLevel()
    {
        oneCLick = true;
        Game.LoadLevel(Game.Scene.Trip);
    }

    /// <summary>
    /// The first call loads the GetCoinsAndFuel scene and builds the model; later calls reuse it
    /// until it is closed. The default true shows the currency panel, and false shows fuel.
    /// </summary>
    private IEnumerator InitGetCoinsAndFuel(bool isShowCurrency = true)
    {
        if (_getCoinsAndFuelModel == null)
        {
            Application.LoadLevelAdditive("GetCoinsAndFuel");
            // An additive load finishes on the next frame, so searching for GetCoinsAndFuelView
            // before this yield would find nothing.
            yield return 0;
            var view = (IGetCoinsAndFuelView) (FindObjectOfType(
                typeof (GetCoinsAndFuelView))
                as GetCoinsAndFuelView).gameObject
                .GetComponent(typeof (IGetCoinsAndFuelView));
            _getCoinsAndFuelModel = new GetCoinsAndFuelModel(view, () =>
            {
                GameObject obj = GameObject.Find("GetCoinsAndFuelCanvas");
                if (obj != null)
                {
                    Destroy(obj);
                }
                // Clearing the model here makes the next shop tap load the scene and build a fresh
                // model.
                _getCoinsAndFuelModel = null;
                _view.SetShades(true);
            });
        }
        if (isShowCurrency)
        {

            _getCoinsAndFuelModel.ShowCurrency();
        }
        else
        {
            _getCoinsAndFuelModel.ShowFuel();
        }
    }

    public void OnbtnMailClick()
    {
        AdvertWrapper.mLog("OnbtnMailClick");
        Audio.PlayAction(global::Audio.Action.OnMailOpen);
        // Set before the load starts because LoadmailBoxView only reads it after its one-frame
        // wait. A different mailbox request made within that frame decides the panel.
        current = window.mail;
        if(_mailBoxView == null)
        {
            StartCoroutine(LoadmailBoxView());
        }
        else
        {
            _mailBoxView.OnBtnMailFuel();
        }
        
    }

    public void ShowNoFuel()
    {
        current = window.end;
        if (_mailBoxView == null)
        {
            StartCoroutine(LoadmailBoxView());
        }
        else
        {
            _mailBoxView.OnBtnShowEndFuelClick();
        }
    }

    private IEnumerator LoadmailBoxView()
    {
        // Waits one frame for the additive mailbox scene, caches its view in the static field,
        // then opens the panel chosen by current.
        Application.LoadLevelAdditive("mailbox");
        yield return null;
        _mailBoxView = FindObjectOfType<mailBoxView>();
        if(current== window.mail)
        {
            _mailBoxView.OnBtnMailFuel();
        }else if(current == window.end)
        {
            _mailBoxView.OnBtnShowEndFuelClick();
        }

    }

    public void ShowSettings()
    {
        if (_settingsWindowView == null)
        {
            StartCoroutine(LoadSettings());
        }
        else
        {
            // Reuses the cached settings view. The callback turns the shades back on when the root
            // window closes.
            _settingsWindowView.OpenRoot(() => { _view.SetShades(true); });
        }
    }

    private IEnumerator LoadSettings()
    {
        Application.LoadLevelAdditive("settings");
        yield return null;
        // Same one-frame wait as the mailbox load. The first open then goes through OpenRoot with
        // the same shade callback.
        _settingsWindowView = FindObjectOfType < SettingsWindowView>();
        _settingsWindowView.OpenRoot(() => { _view.SetShades(true); });
    }

    public void OnButtonChartBoostClick()
    {
    }
}
