/*
 * Runs a timed loading screen: Update fills a bar and a percentage over _timeToLoad seconds, then
 * after _delayAfterFullLoad loads the Map scene if the comic has been shown, or the Comics scene
 * if not. Tapping the scene makes the same choice early, unless a login or box-opening sequence
 * has cleared _canLeavePreloader. Tapping the box or the connect button starts a Facebook login,
 * and BoxOpen handles the result. On a login where the box is not yet opened, the box animations
 * play out, fuel is granted once and the preloader leaves. A coroutine replays a reminder shake
 * until the box opens.
 */
using System;
using System.Collections;
using UnityEngine;
using Random = UnityEngine.Random;
using UnityEngine.UI;
using Lorvizo.Social;
using Lorvizo.Analytics;

public class PreloaderModelView : MonoBehaviour
{
    [SerializeField]
    private Image _preloaderBar;
    [SerializeField]
    private Text _preloaderText;

    [SerializeField]
    private float _timeToLoad;

    [SerializeField]
    private float _delayAfterFullLoad;

    [SerializeField]
    private Button _buttonLeaveScene;

    [SerializeField]
    private Button _buttonBox;

    [SerializeField]
    private GameObject _aliensBlock;

    [SerializeField]
    private Button _buttonFacebookConnect;

    [SerializeField]
    private Animation _boxAnimation;

    [SerializeField]
    private Animation _boxMovementAnimation;

    /// <summary>
    /// Clip names: the center and off clips are played on _boxMovementAnimation, and the open and
    /// remind clips on _boxAnimation.
    /// </summary>
    private const string BOX_GOTO_CENTER = "box_center";

    private const string BOX_OFF = "box_off";

    private const string BOX_OPEN = "box_open";

    private const string BOX_REMIND = "box_remind";

    /// <summary>
    /// Kept so OpenFacebookBoxCycle can stop the endless reminder loop.
    /// </summary>
    private Coroutine _shakeBoxCoroutine;

    private float _timeCounter;

    private bool _isActive;

    /// <summary>
    /// False while a login or box sequence is running, so taps cannot load a scene in the middle of
    /// it.
    /// </summary>
    private bool _canLeavePreloader;

    private void OnEnable()
    {
        _canLeavePreloader = true;

        // Reset on every enable, so re-enabling restarts the countdown from 0%.
        _timeCounter = 0f;
        _isActive = true;

        SetupView();
        _shakeBoxCoroutine = StartCoroutine(ShakeBoxSometimes());

        // The box and the connect button share one handler.
        _buttonBox.onClick.AddListener(OnFacebookConnectClick);
        _buttonFacebookConnect.onClick.AddListener(OnFacebookConnectClick);
        _buttonLeaveScene.onClick.AddListener(OnSceneTap);
        AdvertWrapper.loadAd(0);
    }

    private void OnDisable()
    {
        // Listeners are removed here so the next OnEnable does not add duplicate handlers.
        _buttonFacebookConnect.onClick.RemoveAllListeners();
        _buttonLeaveScene.onClick.RemoveAllListeners();
        _buttonBox.onClick.RemoveAllListeners();
    }

    private void SetupView()
    {
        _aliensBlock.SetActive(true);
    }

    private IEnumerator ShakeBoxSometimes()
    {
        while (true)
        {
            _boxAnimation.Play(BOX_REMIND);
            // The float overload of Random.Range gives the next reminder after 2 to 3 seconds; the
            // loop ends only through StopCoroutine or deactivation.
            yield return new WaitForSeconds(Random.Range(2f, 3f));
        }
    }

    private void OnSceneTap()
    {
        AdvertWrapper.mLog("OnSceneTap");
        TryToLeavePreloader();
    }

    private void TryToLeavePreloader()
    {
        if (!_canLeavePreloader)
            return;

        if (Progress.game.isComicsShowed)
        {
            Application.LoadLevel(Game.Scene.Map.ToString());
        }
        else
        {
            Application.LoadLevel(Game.Scene.Comics.ToString());
        }
    }

    private void OnFacebookConnectClick()
    {
        // The box listener is removed so repeated taps cannot start parallel logins; BoxOpen adds
        // it back if the login fails.
        _buttonBox.onClick.RemoveAllListeners();
        _canLeavePreloader = false;

        // BoxOpen is subscribed before LogIn, so the handler is in place whenever the result
        // arrives.
        FBLeaderboard.OnUserLoggedIn += BoxOpen;
        FBLeaderboard.LogIn();
    }

    private void BoxOpen(bool isLogged)
    {
        _canLeavePreloader = true;

        // Logged in with the box unopened plays the opening; logged in with the box already opened
        // only re-allows leaving; a failed login rearms the box button for a retry.
        if (isLogged && !Progress.game.isOpenBox)
        {
            StartCoroutine(OpenFacebookBoxCycle());
        }
        else if (!isLogged)
        {
            _buttonBox.onClick.AddListener(OnFacebookConnectClick);
        }

        // Unsubscribes so that later logins do not run this handler again.
        FBLeaderboard.OnUserLoggedIn -= BoxOpen;
    }

    private IEnumerator OpenFacebookBoxCycle()
    {
        StopCoroutine(_shakeBoxCoroutine);
        _canLeavePreloader = false;
        _boxMovementAnimation.Play(BOX_GOTO_CENTER);
        // yield return 0 waits one frame, so each clip finishes before the next starts: center,
        // then open, then off.
        while (_boxMovementAnimation.isPlaying)
            yield return 0;
        _boxAnimation.Play(BOX_OPEN);
        while (_boxAnimation.isPlaying)
            yield return 0;
        _boxMovementAnimation.Play(BOX_OFF);
        while (_boxMovementAnimation.isPlaying)
            yield return 0;


        // Once the reward is granted, isOpenBox and SettingsWindowView.flag are both set, so this
        // block cannot grant it again.
        if (!Progress.game.isOpenBox && SettingsWindowView.flag == false)
        {
            Progress.game.isOpenBox = true;

			GameEnergy.AddFuel(3);


            GameEnergy.Reset();

            if (SettingsWindowView.flag == false)
            {
                SettingsWindowView.flag = true;
            }
        }

        yield return new WaitForSeconds(0.1f);
        _canLeavePreloader = true;
        TryToLeavePreloader();
    }

    private void Update()
    {
        if (_isActive)
        {
            _timeCounter += Time.deltaTime;
            // With _timeToLoad 4, after 1 s the bar shows 25%; the clamp holds it at 1 once the
            // counter overshoots.
            UpdateProgressBar(Mathf.Clamp01(_timeCounter / _timeToLoad));
            if (_timeCounter >= _timeToLoad)
            {
                // Clearing _isActive makes OnPreloaderFinish start only once.
                _isActive = false;
                StartCoroutine(OnPreloaderFinish());
            }
        }
        // Checked every frame, even after loading has finished; it quits directly when
        // needGameExitPopup is true and otherwise hands off to QuitGame.
        if (Input.GetKeyUp(KeyCode.Escape))
        {

            if (AdvertWrapper.needGameExitPopup())
            {

                Application.Quit();
            }
            else
            {
                AdvertWrapper.QuitGame();
            }
        }
    }

    private IEnumerator OnPreloaderFinish()
    {
        // Unlike TryToLeavePreloader, this path does not check _canLeavePreloader.
        yield return new WaitForSeconds(_delayAfterFullLoad);

        if (Progress.game.isComicsShowed)
        {
            Application.LoadLevel(Game.Scene.Map.ToString());
        }
        else
        {
            Application.LoadLevel(Game.Scene.Comics.ToString());
        }
    }

    private void UpdateProgressBar(float percent)
    {
        _preloaderBar.fillAmount = percent;
        // The cast truncates, so 0.999 shows 99% and only a full bar shows 100%.
        _preloaderText.text = ((int)(percent * 100)).ToString() + "%";
    }
}
