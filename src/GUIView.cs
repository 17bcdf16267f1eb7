/*
 * Drives the in-race HUD: health and armor bars, level progress, currency and distance text, pause
 * and result panels, booster and skill bars, and icons that fly from world positions into the HUD.
 * Init must be called first; it stores the controller and wires every button to it, so clicks go
 * to the controller and it calls back into the public setters. The booster and skill flags and
 * isBoosterPanelActive are shared state that decides when the booster panel slides open or closed.
 * Timed visuals run as coroutines that poll animations or count unscaled time. Dialog, mailbox and
 * coins-and-fuel windows come from scenes loaded additively on first use and cached afterwards.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;


using Lorvizo.Social;


public class GUIView : MonoBehaviour
{
    [SerializeField] IGUIContainer _container;
    [SerializeField] private GameObject _pausePanel = null;
    [SerializeField] private GameObject _resultPanel = null;
    [Header("Teleport")]
    [SerializeField] private GameObject _teleport;
    [SerializeField] private GameObject _teleportFlash;
    [SerializeField] private Animation _teleportAnimation;
    [SerializeField] private Animation _newWaveAnimation;
    [SerializeField] private GameObject _objectTextNewWave;
    [SerializeField] private Text _textNewWave;
    [Header("Progress bars")]
    [SerializeField] private Image _healthSlider;
    [SerializeField] private Image _armorSlider;
    [SerializeField] private GameObject _healthBar;
    [SerializeField] private GameObject _armorBar;
    [SerializeField] private List<Image> _healthIcons = new List<Image>();
    [SerializeField] private Slider _playerSlider;
    [Header("Boosters & Skills")]
    [SerializeField] private GuiSkillBarController _skillsBarController;

    [SerializeField] private Image _sliderTurbo;
    [SerializeField] private Image _sliderRepair;
    [SerializeField] private Image _sliderBerserk;
    [SerializeField] private Image _sliderAirStrike;
    [SerializeField] private Image _sliderThunderStorm;
    [SerializeField] private Image _sliderDrones;
    [SerializeField] private Image _sliderDoubleCoins;
    [SerializeField] private Image _sliderBallFall;
    [SerializeField] private Image _sliderPepper;
    public Transform BerserkFlyIco;
    public Transform TurboFlyIco;
    public Transform RepairFlyIco;
    public Transform BerserkIco;
    public Transform TurboIco;
    public Transform RepairIco;
    public Transform AirStrikeIco;
    public Transform ThunderstormIco;
    public Transform DronesIco;
    public Transform PepperIco;
    public Transform BallFallIco;
    public Transform DoubleCoinsIco;
    public Image berserkImgFillBack;
    public Image turboImgFillBack;
    public Image repairImgFillBack;
    public Image airstrikeImgFillBack;
    public Image thunderstormImgFillBack;
    public Image dronesImgFillBack;
    public Image pepperImgFillBack;
    public Image ballfallImgFillBack;
    public Image doublecoinsImgFillBack;

    [Header("Top")]
    [SerializeField] private Text _currencyText = null;
    [SerializeField] private Text _planText = null;
    [SerializeField] private Text _distanceText = null;
    public Text CandyText;
    public int candyNum;
    [SerializeField] private List<Image> _musicIcons = new List<Image>(2);
    [SerializeField] private List<Image> _soundIcons = new List<Image>(2);
    public GameObject CandyBar;
    public Transform[] CandyIcos;
    [SerializeField] private GameObject[] startProgressIcos;
    [SerializeField] private GameObject[] endProgressIcos;
    [SerializeField]
    private Animation _hudTopAnim;
    [SerializeField]
    private Animation _hudBottomAnim;
    private const string HUD_BOTTOM_HIDE = "hide_hudBottom";
    private const string HUD_BOTTOM_SHOW = "show_hudBottom";
    private const string HUD_TOP_HIDE = "hide_hudTop";
    private const string HUD_TOP_SHOW = "show_hudTop";
    public RectTransform _bestPositionTransform;
    public Slider bestPositionMarkerSlider;
    [Header("Pause")]
    [SerializeField] private Button _musicBtn = null;
    [SerializeField] private Button _soundBtn = null;
    [SerializeField] private Button _pauseBtnOn = null;
    [SerializeField] private Button _pauseBtnOff = null;
    [SerializeField] private Button _homeBtn = null;
    [SerializeField] private Button _restartBtn = null;
    [SerializeField] private Button _resumeBtn = null;
    [SerializeField] private Button _endhimeBtn = null;
    [SerializeField] private Button _goBtn = null;
    [SerializeField] private Button _btnShare = null;
    [SerializeField] private Button _fuelBtn = null;
    [SerializeField] private Image _infinityFuelIcon = null;
    [SerializeField] private Text _pauseFuelText = null;
    [SerializeField] private Text _textFuel__ = null;
    [SerializeField] private Animation animfuel = null;
    public Texture2D shareTexture;
    [Header("Finish")]
    [SerializeField] private Text _enemyPaymentText = null;
    [SerializeField] private Text _distancePaymentText = null;
    [SerializeField] private Text _collectedPaymentText = null;
    [SerializeField] private Text _allPaymentText = null;
    [SerializeField] private Text _resultCaption = null;
    [SerializeField] private Slider _distanceSlider = null;
    [SerializeField] private GameObject _endlessBest;
    [SerializeField] private RectTransform _playerAvatar = null;
    [SerializeField] private GameObject _friendThumbPrefab = null;
    [SerializeField] private GameObject _gameProgressPanel = null;
    [SerializeField] private GameObject _endlessProgressPanel = null;
    [SerializeField] private Text _bestScoreText = null;
    [SerializeField] private Text _currentScoreText = null;
    [SerializeField] private Animation _bestResultAnim = null;
    //New Results GUI
    [SerializeField] private GameObject _boosterPanel = null;
    [SerializeField] private Animation _boosterAnimPanel = null;
    [SerializeField] private IGUIBoosterPanel _boosterController = null;

    public RectTransform guiCanvas;

    // movements config
    private float _thumbPosY = 72f;
    private float _resultSliderPos;
    /// <summary>
    /// Default delay in real seconds before result counting starts, used when StartResultPayment
    /// gets a negative timeToShow.
    /// </summary>
    const int _timeShow = 3;
    private float _sliderWidth;
    public Animation interfaceAnim;
    private DialogWindowModel _dialogWindowModel;
    private GetCoinsAndFuelModel _getCoinsAndFuelModel;
    private IGUIController _controller;
    public GUIResultView resultView;
    public List<Animation> panelsAnimList = new List<Animation>(2);
    /// <summary>
    /// Starts as an empty delegate so StartResultPayment can invoke it with no null check.
    /// </summary>
    public Action OnCountingEnded = delegate { };
    public GameObject animBoss;
    public Animation animBossFight;
    public GameObject[] DisableOnTestDrive;
    public CoinsAnimationGUI coinsAnimationGUI; //для анимации монет

    public Button CheatButton;

    /// <summary>
    /// Index into CandyIcos of the next candy icon to fly in; SetCandy reads it and then increments
    /// it.
    /// </summary>
    private bool _refreshDisactived = false;

    private float? maxPosition;

    /// <summary>
    /// Pairs each user with its thumbnail object so avatar image updates can be routed; OnDisable
    /// unsubscribes and empties it.
    /// </summary>
    private List<KeyValuePair<FBUser, GameObject>> userScores = new List<KeyValuePair<FBUser, GameObject>>();
    public void ShowAnimBoss()
    {
        StartCoroutine(BossFightAnim());
    }

    /// <summary>
    /// Shows the boss object, polls once per frame until the bossFight clip stops playing, then
    /// hides the object again.
    /// </summary>
    IEnumerator BossFightAnim()
    {
        animBoss.SetActive(true);
        animBossFight.Play("bossFight");
        while (animBossFight.isPlaying)
            yield return 0;
        animBoss.SetActive(false);
    }

    private void Update()
    {
        UpdateFuelText();
    }

    public void ShowAfterTeleportNewWaveBar()
    {
        StartCoroutine(NewWaveBarPanelCycle());
    }

    /// <summary>
    /// Waits 1.5 scaled seconds, so the delay pauses with Time.timeScale, then shows the countdown
    /// clip and hides its object once the clip finishes.
    /// </summary>
    private IEnumerator NewWaveBarPanelCycle()
    {
        yield return new WaitForSeconds(1.5f);        
        _newWaveAnimation.gameObject.SetActive(true);
        _newWaveAnimation.Play("countDown_1");
        while (_newWaveAnimation.isPlaying)
            yield return 0;
        _newWaveAnimation.gameObject.SetActive(false);
    }

    /// <summary>
    /// With anim false the teleport is hidden at once and no race state change or level-start event
    /// happens here; with anim true TeleportCycle does both.
    /// </summary>
    public void StopTeleport(bool anim)
    {
        if (anim)
            StartCoroutine(TeleportCycle());
        else
            _teleport.SetActive(false);
    }

    /// <summary>
    /// Waits for the full flash clip length before switching to the Race state, then hides the
    /// teleport and raises the level-started event, so the event fires after the state has changed.
    /// </summary>
    private IEnumerator TeleportCycle()
    {
        _teleportFlash.SetActive(true);
        var time = _teleportAnimation["portal_flash_1"].length;
        _teleportAnimation.Play("portal_flash_1");
        yield return new WaitForSeconds(time);
        Audio.PlayAction(Audio.Action.OnClick);
        Game.OnStateChange(Game.gameState.Race);
        _teleport.SetActive(false);
        ChangeLocationEffects.OnLevelStarted.Invoke();
    }

    /// <summary>
    /// Order matters: _controller must be set before AttachEvents, because each listener is built
    /// from the controller's methods. Calling Init again adds a second set of listeners to every
    /// button.
    /// </summary>
    public void Init(IGUIController controller)
    {
        _controller = controller;
        resultView.Init();
        AttachEvents();
        SetProgressBarPoints();
    }

    #region Bars
    /// <summary>
    /// Reuses the health image's current fill amount and only switches between car and non-car
    /// display.
    /// </summary>
    public void SetHealthBar(bool car)
    {
        SetHealthBar(_healthSlider.fillAmount, car);
    }

    /// <summary>
    /// car true shows the first health icon and the armor bar filled to f; car false shows the
    /// second icon and the health bar filled to f. f is an Image fill amount, so the useful range
    /// is 0 to 1.
    /// </summary>
    public void SetHealthBar(float f, bool car)
    {
        if (car)
        {
            _healthIcons[0].gameObject.SetActive(true);
            _healthIcons[1].gameObject.SetActive(false);
            _healthSlider.gameObject.SetActive(false);
            _healthBar.SetActive(false);
            _armorBar.SetActive(true);
            _armorSlider.gameObject.SetActive(true);
            _armorSlider.fillAmount = f;
        }
        else
        {
            _healthIcons[0].gameObject.SetActive(false);
            _healthIcons[1].gameObject.SetActive(true);
            _armorSlider.gameObject.SetActive(false);
            _healthBar.SetActive(true);
            _armorBar.SetActive(false);
            _healthSlider.gameObject.SetActive(true);
            _healthSlider.fillAmount = f;
        }
    }

    public void SetRefreshBar(float f)
    {
    }

    /// <summary>
    /// Counts down in unscaled time so it keeps running while the game is paused. The slider's
    /// value tracks the seconds left, from time down to 0, and the object is hidden at the end.
    /// </summary>
    IEnumerator Slider(Slider obj, float haight, float time)
    {
        obj.gameObject.SetActive(true);
        obj.maxValue = time;
        obj.transform.localPosition = new Vector2(obj.transform.localPosition.x, haight);
        while (time > 0)
        {
            obj.value = time;
            time -= Time.unscaledDeltaTime;
            yield return null;
        }
        obj.gameObject.SetActive(false);
    }

    /// <summary>
    /// Only one start icon and one end icon are shown, chosen by the level number. The name is
    /// split on the characters L, e, v and l, and the last piece is parsed: "Level3" gives "3", so
    /// lastNum is 2, start icon 2 is shown and end icon 3 is shown. A final piece that is not a
    /// number makes Convert.ToInt32 throw.
    /// </summary>
    public void SetProgressBarPoints()
    {
        // Start icons:
        var lastNum = Convert.ToInt32(Progress.game.activeLevel.Split("Level".ToCharArray())[Progress.game.activeLevel.Split("Level".ToCharArray()).Length - 1]) - 1;
        for (int i = 0; i < startProgressIcos.Length; i++)
        {
            startProgressIcos[i].SetActive(i == lastNum);
        }
        // End icons:
        for (int i = 0; i < endProgressIcos.Length; i++)
        {
            endProgressIcos[i].SetActive(i == lastNum + 1);
        }
    }

    public void SetDistanceText(string text)
    {
        _distanceText.text = text;
    }

    public void SetCurrencyText(string text)
    {
        _currencyText.text = text;
    }

    public void SetPlayerProgress(float position)
    {
        _playerSlider.value = position;
    }
    #endregion

    #region Panels
    /// <summary>
    /// Pausing snaps the HUD hidden and resuming plays the show clips. Every "*" in the plan text
    /// becomes the day count; once it has been replaced, later calls find no marker and leave the
    /// text as it is.
    /// </summary>
    public void SetPausePanel(bool enable)
    {
        HideInterface(!enable);
        _pausePanel.SetActive(enable);
        var cache = _planText.text;
        _planText.text = cache.Replace("*", Progress.statistics.days.ToString());
    }

    /// <summary>
    /// Waits for both HUD clips to finish before entering PausedRace, so the state changes only
    /// after the HUD animation is done.
    /// </summary>
    private IEnumerator WaitForPause(bool enable)
    {
        _pausePanel.SetActive(enable);

        while (_hudBottomAnim.isPlaying || _hudTopAnim.isPlaying)
        {
            yield return null;
        }

        if (enable)
        {
            Game.OnStateChange(Game.gameState.PausedRace);
        }
    }

    /// <summary>
    /// HideInterface(true) plays the HUD show clips. Closing the panel rebuilds the skills bar for
    /// the active suit.
    /// </summary>
    public void SetBoosterPanel(bool enable)
    {
        HideInterface(true);
        _container.interface_Boosters.ShowBoosters(enable);
        _goBtn.gameObject.SetActive(enable);

        if (!enable)
        {
            SetupSkillsBar();
        }
     }

    public void SetRevivePanel(bool enable, int price = 0)
    {
        _container.interface_Boosters.ShowRevive(price, enable);
    }

    public void ResetRevive()
    {
        _container.interface_Boosters.ResetRevive();
    }

    public void SetMusicBtn(bool toggle)
    {
        if(toggle)
        {
            _musicIcons[0].gameObject.SetActive(true);
            _musicIcons[1].gameObject.SetActive(false);
        }
        else
        {
            _musicIcons[0].gameObject.SetActive(false);
            _musicIcons[1].gameObject.SetActive(true);
        }
    }

    public void SetSoundBtn(bool toggle)
    {
        if (toggle)
        {
            _soundIcons[0].gameObject.SetActive(true);
            _soundIcons[1].gameObject.SetActive(false);
        }
        else
        {
            _soundIcons[0].gameObject.SetActive(false);
            _soundIcons[1].gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// show false samples each hide clip at one second and stops it, so the HUD jumps to that pose
    /// with no visible transition. show true plays the show clips normally.
    /// </summary>
    public void HideInterface(bool show)
    {
        if (!show)
        {
            _hudTopAnim.Play(HUD_TOP_HIDE);
            _hudTopAnim[HUD_TOP_HIDE].time = 1;
            _hudTopAnim.Sample();
            _hudTopAnim.Stop(HUD_TOP_HIDE);

            _hudBottomAnim.Play(HUD_BOTTOM_HIDE);
            _hudBottomAnim[HUD_BOTTOM_HIDE].time = 1;
            _hudBottomAnim.Sample();
            _hudBottomAnim.Stop(HUD_BOTTOM_HIDE);
        }
        else
        {
            _hudTopAnim.Play(HUD_TOP_SHOW);
            _hudBottomAnim.Play(HUD_BOTTOM_SHOW);
        }
    }
    
    /// <summary>
    /// With the default timeToShow of -1, WaitForSeconds finishes at once, so the window appears on
    /// the next frame.
    /// </summary>
    public void SetResultPanel(bool enable, float timeToShow = -1f)
    {
        if (enable)
        {
            StartCoroutine(WaitForResultViewToShow(timeToShow));
        }
        else
        {
            resultView.HideWindow();
        }
    }

    /// <summary>
    /// Hides the HUD before showing the result window, so the two are never on screen together.
    /// </summary>
    private IEnumerator WaitForResultViewToShow(float timeToShow)
    {
        yield return new WaitForSeconds(timeToShow);
        HideInterface(false);
        resultView.ShowWindow();
    }
    /// <summary>
    /// Waits in whole-second steps. A time of 2.5 loops three times, 2.5 then 1.5 then 0.5, so it
    /// waits 3 seconds. After the panel animations and half a second more, it shows the best result
    /// only if the max distance beat the previous one, then enters Finish and plays the failure
    /// sound.
    /// </summary>
    public IEnumerator TimeEnable(GameObject go, float time, bool a = true)
    {
        while (time > 0)
        {
        yield return new WaitForSeconds(1);
        time-=1;
        }
        go.SetActive(a);
         Utilities.RunActor(panelsAnimList, true);
        yield return new WaitForSeconds(0.5f);
        if(Progress.statistics.distanceMaxReached > Progress.statistics.distanceMaxReachedPrevious)
        {
            ShowBestResult();
        }
        Game.OnStateChange(Game.gameState.Finish);
        Audio.PlayAction(Audio.Action.OnMissionFailed);
        RateUsManager.TryToRate(false);
    }
    public void SetResultPayment(int enemy, int distance, int collected, int days, float timeToShow = -1f)
    {
        StartCoroutine(WaitForResultView(enemy, distance, collected, days));
    }

    /// <summary>
    /// Polls each frame until the result panel is active, so the payment values reach resultView
    /// only after its window is showing.
    /// </summary>
    private IEnumerator WaitForResultView(int enemy, int distance, int collected, int days)
    {
        while (!_resultPanel.activeSelf)
        {
            yield return 0;
        }
        resultView.SetResultPayment(enemy, distance, collected, days);
    }

    /// <summary>
    /// Fills the total counter in three stages, distance first, then collected, then enemy. Each
    /// stage starts from the previous running sum, so the total ends at distance + collected +
    /// enemy. For example, 100, 50 and 30 count the total 0 to 100, 100 to 150, then 150 to 180.
    /// </summary>
    private IEnumerator StartResultPayment(int enemy, int distance, int collected, float timeToShow = -1f)
    {
        yield return timeToShow < 0 ? Utilities.WaitForRealSeconds(_timeShow) : Utilities.WaitForRealSeconds(timeToShow);
        StartCoroutine(TextCounter(_distancePaymentText, 0, distance));
        yield return StartCoroutine(TextCounter(_allPaymentText, 0, distance));
        StartCoroutine(TextCounter(_collectedPaymentText, 0, collected));
        yield return StartCoroutine(TextCounter(_allPaymentText, distance, distance + collected));
        StartCoroutine(TextCounter(_enemyPaymentText, 0, enemy));
        yield return StartCoroutine(TextCounter(_allPaymentText, distance + collected, distance + collected + enemy));
        OnCountingEnded();
    }

    /// <summary>
    /// RawVal turns the distance into a 0 to 1 fraction of the finish distance before it is stored.
    /// </summary>
    public void SetResultDistanceSlider(float distance, float finish)
    {
        _resultSliderPos = RawVal(distance, finish);
        StartCoroutine(PlaySlider(_resultSliderPos));
    }

    IEnumerator PlaySlider(float to)
    {
        yield return null;
    }

    /// <summary>
    /// Only moves the avatar forward. With a slider width of 400 and a current x of 100, the
    /// current fraction is 0.25; percentTo 0.5 moves it to x 200, y 72, and percentTo 0.2 leaves it
    /// where it is.
    /// </summary>
    private void UpdatePlayerThumbPosition(float percentTo)
    {
        float curPercentage = _playerAvatar.anchoredPosition.x / _distanceSlider.GetComponent<RectTransform>().sizeDelta.x;
        if (percentTo > curPercentage)
        {
            _playerAvatar.anchoredPosition = Vector2.right * percentTo * _distanceSlider.GetComponent<RectTransform>().sizeDelta.x + Vector2.up * _thumbPosY;
        }
    }

    public void SetPlayerThumb(float from, float to, float max)
    {
    }

    public void SetFriendsThumb(float maxPos)
    {
    }

    /// <summary>
    /// The best score shown is the stored best only when it is positive and not below the current
    /// score; otherwise the current score is shown. Current 120 with best 100 displays 120.
    /// </summary>
    public void SetEndlessProgress(int currentScore, int bestScore)
    {
        if (_gameProgressPanel.activeSelf) _gameProgressPanel.SetActive(false);
        if (!_endlessProgressPanel.activeSelf) _endlessProgressPanel.SetActive(true);
        _currentScoreText.text = currentScore.ToString();
        _bestScoreText.text = bestScore > 0 && bestScore >= currentScore ? bestScore.ToString() : currentScore.ToString();
    }

    public void SetPauseBtnDisable()
    {
        _pauseBtnOff.interactable = false;
    }

    /// <summary>
    /// Find returns a default pair with a null Key when no user matches, so the null check skips
    /// unknown users. The avatar must be at mask/Avatar under the thumbnail.
    /// </summary>
    private void OnUserImageUpdated(FBUser user)
    {
        var pair = userScores.Find(score => score.Key.userID == user.userID);
        if (pair.Key != null)
        {
            pair.Value.transform.Find("mask").Find("Avatar").GetComponent<RawImage>().texture = user.image;
        }
    }

    private void ScoresLoaded(List<FBUser> list)
    {
    }

    /// <summary>
    /// Unsubscribes each user's image event before dropping the pair, so no handler stays attached
    /// to this disabled view.
    /// </summary>
    private void OnDisable()
    {
        while (userScores.Count > 0)
        {
            userScores[0].Key.OnImageUpdated -= OnUserImageUpdated;
            userScores.RemoveAt(0);
        }
    }


    /// <summary>
    /// Waits half a real second, then counts up in 20 steps using integer division. Counting 0 to
    /// 100 gives a step of 5, shown every 0.01 real seconds. When the gap is under 20, the step is
    /// 0 and the loop is skipped, so 0 to 15 jumps straight to 15. The last line always sets the
    /// exact target.
    /// </summary>
    private IEnumerator TextCounter(Text text, int current, int need)
    {
        float timer = 0.5f;
        while (timer > 0)
        {
            timer -= Time.unscaledDeltaTime;
            yield return 0;
        }

        if (need > 0)
        {
            // Only a positive target plays the score sound, and its first clip is set not to loop,
            // so it plays once.
            var audioAction = Audio.GetAction(Audio.Action.OnFortuneScore);
            audioAction.clips[0].loop = false;
            audioAction.InvokeAction();
        }

        int step = (need - current) / 20;

        while (current < need && step > 0)
        {
            current += step;
            text.text = current.ToString();
            yield return Utilities.WaitForRealSeconds(0.01f);
        }

        text.text = need.ToString();
    }

    /// <summary>
    /// Shows the per-start fuel cost as a negative number, plays the decrease animation forward,
    /// and calls the controller's Restart only when that animation finishes.
    /// </summary>
    public void ShowAnim()
    {
        _textFuel__.text = "-" + PriceConfig.instance.energy.eachStart.ToString();
                var i = ActiveAnimation.Play(animfuel, "decreaseFuel", AnimationOrTween.Direction.Forward);

        i.onFinished.Add(new EventDelegate(() =>
        {
            _controller.Restart();
        }));
    }

    #endregion

    /// <summary>
    /// Each button forwards to the controller. The end button runs ShowInterstitialAd before going
    /// home. The share button is optional, so it is checked for null first.
    /// </summary>
    private void AttachEvents()
    {
        _pauseBtnOff.onClick.AddListener(_controller.OnPauseClick);
        _resumeBtn.onClick.AddListener(_controller.OnResumeClick);
        _restartBtn.onClick.AddListener(_controller.OnRestartClick);
        _endhimeBtn.onClick.AddListener(() =>
        {
            ShowInterstitialAd();
            _controller.OnHomeClick();
        });
        _homeBtn.onClick.AddListener(_controller.OnHomeClick);
        _musicBtn.onClick.AddListener(_controller.OnMusicClick);
        _soundBtn.onClick.AddListener(_controller.OnSoundClick);
        _goBtn.onClick.AddListener(_controller.OnGoClick);
        _fuelBtn.onClick.AddListener(_controller.OnFuelClick);
        if (_btnShare) _btnShare.onClick.AddListener(_controller.OnShareClick);
    }
    
    /// <summary>
    /// Static, so one mailbox view found after the first additive load is shared by every GUIView
    /// instance.
    /// </summary>
    public static mailBoxView _mailBoxView;
    void Restart()
    {
        _controller.Restart();
    }

    private void ShowInterstitialAd()
    {
    }

    /// <summary>
    /// Returns the fraction of the finish reached, clamped to 0 to 1: 150 of 300 gives 0.5, and 400
    /// of 300 gives 1.
    /// </summary>
    private float RawVal(float tr, float finishPosition)
    {
        return Mathf.Clamp01(tr / finishPosition);
    }

    /// <summary>
    /// The first call loads the mailbox scene; later calls reuse the cached view.
    /// </summary>
    public void ShowNoFuel()
    {
        if (_mailBoxView == null)
        {
            StartCoroutine(LoadmailBoxView());
        }
        else
        {
            _mailBoxView.OnBtnShowEndFuelClick();
        }
    }

    /// <summary>
    /// Waits one frame after the additive load so the scene's objects exist before FindObjectOfType
    /// looks for the view.
    /// </summary>
    IEnumerator LoadmailBoxView()
    {
        Application.LoadLevelAdditive("mailbox");
        yield return null;
        _mailBoxView = FindObjectOfType<mailBoxView>();
        _mailBoxView.OnBtnShowEndFuelClick();
    }

    /// <summary>
    /// Runs every frame from Update, but only while the pause panel is visible. With infinite
    /// energy, the number is hidden and the infinity icon is shown.
    /// </summary>
    private void UpdateFuelText()
    {
        if (!_pausePanel.activeSelf)
            return;

        if (!Progress.gameEnergy.isInfinite)
        {
            _pauseFuelText.text = GameEnergy.GetEnergy.ToString();
        }
        else
        {
            if (_pauseFuelText.gameObject.activeSelf)
                _pauseFuelText.gameObject.SetActive(false);
            if (!_infinityFuelIcon.gameObject.activeSelf)
                _infinityFuelIcon.gameObject.SetActive(true);
        }
    }

    public void ShowDialogWindow(DialogWindowModel.DialogType type)
    {
        StartCoroutine(InitDialogWindow(type));
    }

    /// <summary>
    /// The dialog scene is loaded and its model built only on the first request, after one frame.
    /// Later requests reuse the model and just open the requested panel.
    /// </summary>
    private IEnumerator InitDialogWindow(DialogWindowModel.DialogType type)
    {
        if (_dialogWindowModel == null)
        {
            Application.LoadLevelAdditive("DialogCanvas");
            yield return 0;
            var go = FindObjectOfType<DialogWindowView>().gameObject;
            IDialogWindowView view = (IDialogWindowView)go.GetComponent(typeof(IDialogWindowView));
            _dialogWindowModel = new DialogWindowModel(view);
        }

        _dialogWindowModel.SetPanel(type, true);
    }

    public void ShowGetCoinsAndFuelWindow(bool isShowCurrency = true)
    {
        StartCoroutine(InitGetCoinsAndFuel(isShowCurrency));
    }

    public void ShowBestResult()
    {
        resultView.SetBestDistance();
    }

    /// <summary>
    /// The close callback destroys the loaded canvas and clears the model, so the next request
    /// loads the scene again instead of reusing a destroyed view.
    /// </summary>
    private IEnumerator InitGetCoinsAndFuel(bool isShowCurrency = true)
    {
        if (_getCoinsAndFuelModel == null)
        {
            Application.LoadLevelAdditive("GetCoinsAndFuel");
            yield return 0;
            var go = FindObjectOfType<GetCoinsAndFuelView>().gameObject;
            IGetCoinsAndFuelView view = (IGetCoinsAndFuelView)go.GetComponent(typeof(IGetCoinsAndFuelView));
            _getCoinsAndFuelModel = new GetCoinsAndFuelModel(view, () => {
                var canvas = GameObject.Find("GetCoinsAndFuelCanvas");
                if (canvas != null)
                {
                    Destroy(canvas);
                }
                _getCoinsAndFuelModel = null;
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

    public void SetBestThumb(float pos, float maxPos)
    {
        var clampPos = Mathf.Clamp(pos, 0, maxPos);
        bestPositionMarkerSlider.value = Progress.statistics.maxDistancePercentOnLevel;
        _bestPositionTransform.gameObject.SetActive(true);
    }

    /// <summary>
    /// percent must be in the marker slider's range for the marker to land in place.
    /// </summary>
    public void SetBestThumb(float percent)
    {
        bestPositionMarkerSlider.value = percent;
        _bestPositionTransform.gameObject.SetActive(true);
    }

    public void HideBestThumb()
    {
        _bestPositionTransform.gameObject.SetActive(false);
    }

    /// <summary>
    /// Shows only the child whose name equals color; when no name matches, every child is hidden.
    /// </summary>
    public void SetCandyColor(string color, Transform candy)
    {
        for (int i = 0; i < candy.childCount; i++)
        {
            Transform child = candy.GetChild(i);
            child.gameObject.SetActive(child.name == color);
        }
    }

    /// <summary>
    /// Uses candyNum as the icon index and then increments it, so calls beyond CandyIcos.Length
    /// without resetting candyNum throw.
    /// </summary>
    public void SetCandy(Vector2 position, string color)
    {
        StartCoroutine(IcoAnim(position, CandyIcos[candyNum], true));
        SetCandyColor(color, CandyIcos[candyNum]);
        candyNum++;
    }

    public void SetEndlessResult(float best)
    {
        _distanceSlider.gameObject.SetActive(false);
        _endlessBest.SetActive(true);
        _endlessBest.transform.Find("TextBestScore").GetComponent<Text>().text = best.ToString() + " m";
    }

    public void SetupSkillsBar()
    {
        _skillsBarController.Setup(Progress.Player.activeBobSuit);
    }

    #region Скилы
    /// <summary>
    /// The first positive value with firstTime set marks berserk as active and shows its bar alone.
    /// When the value reaches zero, the flag is cleared and the method returns before the fill
    /// update, leaving the last fill in place. It closes the panel only when no other booster or
    /// skill is active.
    /// </summary>
    public void SetBerserkerBar(float f, bool firstTime)
    {
        if (f <= 0)
        {
            if (isBerserkerActive)
            {
                isBerserkerActive = false;
                if (isTurboActive || isRepairActive) return;
                if (isAirStrikeActive || isThunderstormActive || isDronesActive || isPepperActive || isDoubleCoinsActive || isFallBallActive) return;
                PlayBoosterAnim();
                return;
            }
        }
        else
        {
            if (!isBerserkerActive)
            {
                if (firstTime)
                {
                    lastBoosterUsed = "berserk";
                    isBerserkerActive = true;
                    SetBerserkBoosterBar();
                }
            }
        }
        _sliderBerserk.fillAmount = f;
    }

    /// <summary>
    /// These flags record which bar is showing. PlayBoosterAnim reads them to decide whether the
    /// panel may close, and SetBoostersBar and SetSkillBars overwrite them.
    /// </summary>
    private bool isBerserkerActive = false;
    private bool isTurboActive = false;
    private bool isRepairActive = false;

    private bool isAirStrikeActive = false;
    private bool isThunderstormActive = false;
    private bool isDronesActive = false;
    private bool isPepperActive = false;
    private bool isDoubleCoinsActive = false;
    private bool isFallBallActive = false;

    /// <summary>
    /// Same pattern as SetBerserkerBar, but when the value ends it checks only the berserk and
    /// repair flags before asking the panel to close.
    /// </summary>
    public void SetTurboBar(float f, bool firstTime)
    {
        if (f <= 0)
        {
            if (isTurboActive)
            {
                isTurboActive = false;
                if (isBerserkerActive || isRepairActive) return;
                PlayBoosterAnim();
                return;
            }
        }
        else
        {
            if (!isTurboActive)
            {
                if (firstTime)
                {
                    lastBoosterUsed = "turbo";
                    isTurboActive = true;
                    SetTurboBoosterBar();
                }
            }
        }

        _sliderTurbo.fillAmount = f;
    }

    public void SetRepairBar(float f, bool firstTime)
    {

        if (f <= 0)
        {
            if (isRepairActive)
            {
                isRepairActive = false;
                if (isTurboActive || isBerserkerActive) return;
                PlayBoosterAnim();
                return;
            }
        }
        else
        {
            if (!isRepairActive)
            {
                if (firstTime)
                {
                    lastBoosterUsed = "repair";
                    isRepairActive = true;
                    SetRepairBoosterBar();
                }
            }
        }
        _sliderRepair.fillAmount = f;
    }

    /// <summary>
    /// Every parameter defaults to false, so calling it with no arguments clears all three booster
    /// flags and hides their sliders, backs and icons. Passing true for one shows only that
    /// booster.
    /// </summary>
    private void SetBoostersBar(bool turbo = false, bool berserk = false, bool repair = false)
    {
        isTurboActive = turbo;
        isRepairActive = repair;
        isBerserkerActive = berserk;

        _sliderTurbo.gameObject.SetActive(turbo);
        _sliderRepair.gameObject.SetActive(repair);
        _sliderBerserk.gameObject.SetActive(berserk);

        turboImgFillBack.enabled = turbo;
        repairImgFillBack.enabled = repair;
        berserkImgFillBack.enabled = berserk;

        TurboIco.gameObject.SetActive(turbo);
        RepairIco.gameObject.SetActive(repair);
        BerserkIco.gameObject.SetActive(berserk);
    }

    /// <summary>
    /// Works like SetBoostersBar for the six skills; calling it with no arguments clears and hides
    /// them all.
    /// </summary>
    private void SetSkillBars(bool airStrike = false, bool thunderStorm = false, bool drones = false, bool pepper = false, bool doubleCoins = false, bool fallBall = false)
    {

        isAirStrikeActive = airStrike;
        isThunderstormActive = thunderStorm;
        isDronesActive = drones;
        isPepperActive = pepper;
        isDoubleCoinsActive = doubleCoins;
        isFallBallActive = fallBall;

        _sliderAirStrike.gameObject.SetActive(airStrike);
        _sliderThunderStorm.gameObject.SetActive(thunderStorm);
        _sliderDrones.gameObject.SetActive(drones);
        _sliderBallFall.gameObject.SetActive(fallBall);
        _sliderDoubleCoins.gameObject.SetActive(doubleCoins);
        _sliderPepper.gameObject.SetActive(pepper);

        airstrikeImgFillBack.enabled = airStrike;
        thunderstormImgFillBack.enabled = thunderStorm;
        dronesImgFillBack.enabled = drones;
        ballfallImgFillBack.enabled = fallBall;
        doublecoinsImgFillBack.enabled = doubleCoins;
        pepperImgFillBack.enabled = pepper;

        AirStrikeIco.gameObject.SetActive(airStrike);
        ThunderstormIco.gameObject.SetActive(thunderStorm);
        DronesIco.gameObject.SetActive(drones);
        BallFallIco.gameObject.SetActive(fallBall);
        DoubleCoinsIco.gameObject.SetActive(doubleCoins);
        PepperIco.gameObject.SetActive(pepper);
    }

    /// <summary>
    /// PlayBoosterAnim runs while the booster flags are still set: a closed panel opens, and an
    /// open one stays open. Then all boosters are cleared and only the named skill is shown. An
    /// unknown type leaves every skill as it was.
    /// </summary>
    public void SetSkillBar(float f, string type)
    {
        PlayBoosterAnim();
        SetBoostersBar();

        switch (type)
        {
            case "AirStrike":
                SetSkillBars(true, false, false, false, false, false);
                break;
            case "Thunderstorm":
                SetSkillBars(false, true, false, false, false, false);
                break;
            case "Drones":
                SetSkillBars(false, false, true, false, false, false);
                break;
            case "Pepper":
                SetSkillBars(false, false, false, true, false, false);
                break;
            case "DoubleCoins":
                SetSkillBars(false, false, false, false, true, false);
                break;
            case "FallBall":
                SetSkillBars(false, false, false, false, false, true);
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Returns true when any of the other five skill flags is set; an unknown type always returns
    /// false.
    /// </summary>
    public bool SomeOtherSkillActiveExcept(string type)
    {
        switch (type)
        {
            case "AirStrike":
                if (isThunderstormActive || isDronesActive || isPepperActive || isDoubleCoinsActive || isFallBallActive) return true;
                break;
            case "Thunderstorm":
                if (isAirStrikeActive || isDronesActive || isPepperActive || isDoubleCoinsActive || isFallBallActive) return true;
                break;
            case "Drones":
                if (isAirStrikeActive || isThunderstormActive || isPepperActive || isDoubleCoinsActive || isFallBallActive) return true;
                break;
            case "Pepper":
                if (isAirStrikeActive || isThunderstormActive || isDronesActive || isDoubleCoinsActive || isFallBallActive) return true;
                break;
            case "DoubleCoins":
                if (isAirStrikeActive || isThunderstormActive || isDronesActive || isPepperActive || isFallBallActive) return true;
                break;
            case "FallBall":
                if (isAirStrikeActive || isThunderstormActive || isDronesActive || isPepperActive || isDoubleCoinsActive) return true;
                break;
            default:
                break;
        }
        return false;
    }

    /// <summary>
    /// Only forwards the time to the skills bar controller; type and firstTime are not used here.
    /// </summary>
    public void SetSkillGuiBar(float f, string type, bool firstTime = false)
    {
        _skillsBarController.OnSkillTimeChanged(f);
    }

    /// <summary>
    /// Generic form of the per-bar setters. The caller's flag is passed by ref, so clearing or
    /// setting it here changes the field itself. Callback shows the matching bar the first time,
    /// and lastBoosterUsed records the type.
    /// </summary>
    public void SetSkillGuiBar(bool firstTime, float f, string type, ref bool value, Image slider, Action Callback)
    {
        if (f <= 0)
        {
            if (value)
            {
                value = false;
                if (isBerserkerActive || isRepairActive || isTurboActive) return;
                if (SomeOtherSkillActiveExcept(type)) return;
                PlayBoosterAnim();
                return;
            }
        }
        else
        {
            if (!value)
            {
                if (firstTime)
                {
                    lastBoosterUsed = type;
                    value = true;
                    Callback.Invoke();
                }
            }
        }
        slider.fillAmount = f;
    }

    public void SetAirStrikeBar(float f)
    {
        if (f <= 0)
        {
            if (isRepairActive)
            {
                isRepairActive = false;
                if (isTurboActive || isBerserkerActive) return;
                PlayBoosterAnim();
                return;
            }
        }
        else
        {
            if (!isRepairActive)
            {
                isRepairActive = true;
                SetRepairBoosterBar();
            }
        }
        _sliderRepair.fillAmount = f;
    }

    private bool isBoosterPanelActive = false;

    /// <summary>
    /// Acts as a toggle. A closed panel plays BoosterBar forward from the start. An open panel
    /// stays open while any booster or skill flag is set; otherwise the clip plays backward from
    /// time 1 at speed -1 to close it. Callers clear their own flag before calling so the last bar
    /// to end can close the panel.
    /// </summary>
    public void PlayBoosterAnim()
    {
        if (!isBoosterPanelActive)
        {
            isBoosterPanelActive = true;

            if (_boosterAnimPanel)
            {
                _boosterAnimPanel["BoosterBar"].time = 0;
                _boosterAnimPanel["BoosterBar"].speed = 1;
                _boosterAnimPanel.Play("BoosterBar");
            }
        }
        else
        {
            if (isBerserkerActive || isTurboActive || isRepairActive) return;
            if (isAirStrikeActive || isThunderstormActive || isDronesActive || isPepperActive || isDoubleCoinsActive || isFallBallActive) return;

            isBoosterPanelActive = false;

            if (_boosterAnimPanel)
            {
                _boosterAnimPanel["BoosterBar"].time = 1;
                _boosterAnimPanel["BoosterBar"].speed = -1;
                _boosterAnimPanel.Play("BoosterBar");
            }
        }

        
    }

    /// <summary>
    /// The three set-booster methods share one order: update the panel, hide every skill bar, then
    /// show only their own booster. The enable parameter is not read.
    /// </summary>
    public void SetBerserkBoosterBar(bool enable = true)
    {
        PlayBoosterAnim();
        SetSkillBars();
        SetBoostersBar(false, true);
    }

    public void SetTurboBoosterBar(bool enable = true)
    {
        PlayBoosterAnim();
        SetSkillBars();
        SetBoostersBar(true);
    }

    public void SetRepairBoosterBar(bool enable = true)
    {
        PlayBoosterAnim();
        SetSkillBars();
        SetBoostersBar(false, false, true);
    }
    #endregion

    public void SetBerserk(Vector2 position)
    {
        StartCoroutine(IcoAnim(position, BerserkFlyIco));
    }

    public void SetTurbo(Vector2 position)
    {
        StartCoroutine(IcoAnim(position, TurboFlyIco));
    }

    public void SetRepair(Vector2 position)
    {
        StartCoroutine(IcoAnim(position, RepairFlyIco));
    }

    public void SetAirStrike(Vector2 position)
    {
    }

    public void SetThunderstorm(Vector2 position)
    {
    }

    public void SetDrones(Vector2 position)
    {
    }

    public void SetPepper(Vector2 position)
    {
    }

    public void SetDoubleCoins(Vector2 position)
    {
    }

    public void SetBallFall(Vector2 position)
    {
    }

    /// <summary>
    /// Maps a viewport point into canvas coordinates centred on the canvas middle. With an 800x600
    /// canvas, viewport (0.5, 0.5) gives (0, 0) and viewport (1, 0) gives (400, -300). A null
    /// camera falls back to Camera.main.
    /// </summary>
    public Vector2 WorldToCanvas(RectTransform canvas, Vector3 world_position, Camera camera = null)
    {
        if (camera == null)
        {
            camera = Camera.main;
        }
        Vector3 viewportPosition = camera.WorldToViewportPoint(world_position);
        return new Vector2(viewportPosition.x * canvas.sizeDelta.x - canvas.sizeDelta.x * 0.5f,
                           viewportPosition.y * canvas.sizeDelta.y - canvas.sizeDelta.y * 0.5f);
    }

    /// <summary>
    /// The icon is first reparented to the canvas so its positions are in canvas space; icoPos is
    /// its resting spot there. It then moves from the converted world point to that spot at three
    /// times deltaTime per frame, about a third of a second, and goes back to its old parent. Candy
    /// icons stay visible afterwards; the others are hidden.
    /// </summary>
    private IEnumerator IcoAnim(Vector2 pos, Transform ico, bool isCandy = false)
    {
        float timer = 0;
        var lastParent = ico.parent;
        ico.SetParent(guiCanvas.transform);
        var avatarPos = WorldToCanvas(guiCanvas, pos);
        var icoPos = ico.localPosition;
        ico.gameObject.SetActive(true);
        ico.localPosition = avatarPos;
        while (timer <= 1)
        {
            timer += Time.deltaTime * 3f;
            ico.localPosition = Vector3.Lerp(avatarPos, icoPos, timer);
            yield return 0;
        }
        ico.SetParent(lastParent);
        if (!isCandy)
            ico.gameObject.SetActive(false);
    }

    private string lastBoosterUsed = string.Empty;

    /// <summary>
    /// Samples the first frame of BoosterBar and stops it, so the panel starts at the clip's
    /// initial pose without playing.
    /// </summary>
    void OnEnable()
    {
        _boosterAnimPanel.Play("BoosterBar");
        _boosterAnimPanel["BoosterBar"].time = 0;
        _boosterAnimPanel.Sample();
        _boosterAnimPanel.Stop();
    }
}
