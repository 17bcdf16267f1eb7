/*
 * Runs the main menu's interface layer. It shows currency, keys and fuel, wires the top and bottom
 * panel buttons to a sibling InterfaceControllersModel, and animates the side panels of four
 * swipeable pages: Map, Garage, Office and Playroom, at indices 0 to 3. Swipes from
 * InterfacePointerScroll, or static Action fields raised elsewhere, reach OnSwipeStarted and
 * OnSwipeEnded, which collapse or expand panels, fire market notifications and set the static
 * currentLocation. OnEnable runs Init, which finds the model and attaches listeners, and OnDisable
 * detaches them. Dialog windows come from a DialogCanvas scene that is loaded additively on first
 * use and then reused.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Lorvizo.Social;
using UnityEngine;
using UnityEngine.UI;

public class InterfaceControllersView: MonoBehaviour
{
    [Header("Top panel")]
    [SerializeField] private Button _buttonAchievements;
    [SerializeField] private Button _buttonLeaderboard;
    [SerializeField] private Button _buttonSettings;
    [SerializeField] private Button _buttonAddCurrency;
    [SerializeField] private Button _buttonAddFuel;
    [SerializeField] private Text _textCurrencyCount;
    [SerializeField] private Text _textFuelCount;
    [SerializeField] private Text _textSilverKeys;
    [SerializeField] private Text _textGoldenKeys;
    /// <summary>
    /// Shown instead of the fuel count while energy is infinite; see OnFuelChanged.
    /// </summary>
    [SerializeField] private GameObject _infinityFuel;
    /// <summary>
    /// Hidden while a mini game runs and shown again when it finishes.
    /// </summary>
    [SerializeField] private GameObject[] _objectsToHide;
	
    [Header("Bottom panel")]
    [SerializeField] private Button _buttonMap;
	[SerializeField] private Button _buttonGarage;
	[SerializeField] private Button _buttonOffice;
    [SerializeField] private Button _buttonPlayroom;
	[SerializeField] private Button _buttonRace;
	[SerializeField] private Button _buttonRaceTest;
    [SerializeField] private Text _textFuel__;
    [SerializeField] private Animation animfuel;
    /// <summary>
    /// Overlay that is active exactly while the race button is disabled; SetupRaceButton keeps the
    /// two in step.
    /// </summary>
    [SerializeField] private GameObject _buttonRaceClosedGameObject;

    [Header("Windows")]
	[SerializeField] private GarageSettingsView _settingsView;

	/// <summary>
	/// Found on the same GameObject in Init; it receives most button clicks and must exist before
	/// AttachEvents runs.
	/// </summary>
	private InterfaceControllersModel _model;
	private GarageSettingsModel _settingsModel;
	/// <summary>
	/// Stays null until the first dialog request loads DialogCanvas; after that it is reused for
	/// every later dialog.
	/// </summary>
	private DialogWindowModel _dialogWindowModel;

    [Header("Scenes")]
	[SerializeField] private InterfaceScene _mapScene;
	[SerializeField] private InterfaceScene _garageScene;
	[SerializeField] private InterfaceScene _officeScene;
    [SerializeField] private InterfaceScene _playroomScene;
	[SerializeField] public InterfacesScroller interfacesScroller;

    [SerializeField] private Animation _mapAnim;
    [SerializeField] private Animation _garageAnim;
    [SerializeField] private Animation _officeAnim;
    [SerializeField] private Animation _playroomAnim;

    [SerializeField] private MapView _mapView;
    [SerializeField] private NewGarageView _garageView;
    [SerializeField] private OfficeView _officeView;
    [SerializeField] private PlayroomView _playroomView;
    
    [Space(10)]
    [Header("Animations")]
    [SerializeField]
    private AnimationBlock[] _animationBlocks;
    [Header("InterfacePointerScroll")]
    public InterfacePointerScroll pointerScroll;
    [Header("Other")]
    public Button _buttonMail;

	public Action OnClickBtn = () => {};
	public Button _buttonOpenSettings;
	public Button _buttonHideSettings;
	public Button _buttonChartBoost;
	public Animation _animationSettingsPanel;
	public Button _closePanelMenu;
	public Button _closePanelMenu1;
	public GameObject _SettingsPanel;
	public GameObject preloader;


	/// <summary>
	/// Clip names for the bottom buttons and the side panels. The left panel always uses the _01
	/// roll clips, while the right panel uses the _02 variants on the Map and Playroom pages; see
	/// StartAnimation.
	/// </summary>
	private string animButtonCollapse = "pane_colapse_01";
	private string animButtonExpand = "pane_expand_01";
	private string animButtonCollapsed = "pane_colapsed_01";
	private string animButtonExpanded = "pane_expanded_01";
	private string animPanelRightIn = "right_pane_rollIn_01";
	private string animPanelRightOut = "right_pane_rollOut_01";
	private string animPanelRightInPlayroom = "right_pane_rollIn_02";
	private string animPanelRightOutPlayroom = "right_pane_rollOut_02";
	private string animPanelLeftIn = "left_pane_rollIn_01";
	private string animPanelLeftOut = "left_pane_rollOut_01";
	[SerializeField] private GameObject _shadesContainer;


	/// <summary>
	/// Set to the map scene in Init.
	/// </summary>
	private InterfaceScene _currentScene;

	/// <summary>
	/// Static, so it is shared by every instance and keeps its value between scene loads;
	/// OnSwipeEnded sets it to the page the player lands on.
	/// </summary>
	public static Location currentLocation = Location.Map;

	/// <summary>
	/// Each static hook starts as an empty lambda, so raising it with no subscribers does not throw
	/// a NullReferenceException. Instance handlers are added in AttachEvents and removed in
	/// RemoveEvents, so a disabled view no longer reacts to them.
	/// </summary>
	public static Action<bool> OnChoosenLocationAct = (param0) => {};
	public static Action OnMailClickAct = () => {};
	public static Action OnCurrencyChangedAct = () => {};
	public static Action OnNotEnoughtCurrencyAct = () => {};
	public static Action OnFuelChangedAct = () => {};
	public static Action<int> OnSwipeStartAct = (param0) => {};
	public static Action<int> OnSwipeEndAct = (param0) => {};
	public static Action OnMiniGameStartedAct = () => {};
	public static Action OnMiniGameFinishedAct = () => {};
	public static Action OnReset = () => {};
	public static Action<bool> ChangeKeyBankState = (param0) => {};
	public static Action OnSceneLoaded = () => { };
	public static Action OnPromoCodeRecieved = () => { };
	/// <summary>
	/// Reset to false on every OnEnable.
	/// </summary>
	public static bool MinigameIsOpened;
    /// <summary>
    /// When true, market visits are counted in WaitForSceneToFullySetup instead of on each swipe
    /// into the garage.
    /// </summary>
    public static bool Open_Cars_For_Full_Market = false;

	public TutorialMarket tutorial;

	public Button btn_FB;

	/// <summary>
	/// Per-instance flags, so the extra Upgrades or Guns notification fires on the first visit
	/// after each load of this object.
	/// </summary>
	private bool didClickOnOfficeFirstTime;
	private bool didClickOnGarageFirstTime;
	/// <summary>
	/// Starts at 0, the Map page, so the first swipe into the garage counts as a new market visit.
	/// </summary>
	private int prevScene;



    /// <summary>
    /// StartCoroutine runs the coroutine only up to its first yield, which comes straight away. So
    /// Init and the Entrance flag copy below are both done before the coroutine reads
    /// Entrance.afterTestDrive three frames later.
    /// </summary>
    private void OnEnable()
    {
        StartCoroutine(WaitForSceneToFullySetup());
        Init();
        MinigameIsOpened = false;
        if (pointerScroll != null)
        {
            pointerScroll.OnBeginScroll += pointerScroll_OnBeginScroll;
            pointerScroll.OnEndScroll += pointerScroll_OnEndScroll;
        }
        // Keeps whether the scene was entered from a test drive, then clears the test flag so a
        // later race is not treated as a test.
        Entrance.afterTestDrive = Entrance.isTestLevel;
        Entrance.isTestLevel = false;
        NewGarageCarsModel.OnSelectDeselectCarPreview+=OnSelectDeselectCarPreview;
    }

    /// <summary>
    /// Shows the test-drive button only for a previewed car that is not yet bought and whose index
    /// is 2 or more. Example: carIndex 3, not bought, sets Entrance.isTestLevel to true and
    /// testCarIndex to 3. Example: carIndex 1, or any deselect, hides the button and resets
    /// testCarIndex to -1.
    /// </summary>
    private void OnSelectDeselectCarPreview(bool isActive, int carIndex)
    {
	    // This button is optional in the scene; without it the preview event changes nothing.
	    if (_buttonRaceTest == null)
    	{
    		return;  
    	}
        _buttonRaceTest.gameObject.SetActive(isActive);
        
        if (!isActive||(carIndex < 2))
        {
        	Entrance.isTestLevel = false;
        	Entrance.testCarIndex = -1;
            _buttonRaceTest.gameObject.SetActive(false);
            return;
        }

         if(isActive &&(carIndex > 1))
        {
                // Progress.game.carsBought is indexed by the same car index, so carIndex must be
                // within that list.
                if (!Progress.game.carsBought.list[carIndex].value)
                {
                    UnityEngine.Animation anim = _buttonRaceTest.GetComponent<UnityEngine.Animation>();
                    ActiveAnimation.Play(anim, "show_testDrive", AnimationOrTween.Direction.Forward);
                    Entrance.isTestLevel = true;
                    Entrance.testCarIndex = carIndex;
                }
                else
                {
                    Entrance.isTestLevel = false;
                    Entrance.testCarIndex = -1;
                    _buttonRaceTest.gameObject.SetActive(false);
                }
        }
        
        

    }

    /// <summary>
    /// Waits three frames so the other views can finish setting up before being driven. It then
    /// opens the garage cars panel after a test drive, or on every third market visit when
    /// Open_Cars_For_Full_Market is set. Example: the visit count goes from 5 to 6, and 6 % 3 == 0
    /// opens the panel. The preloader is hidden two seconds later.
    /// </summary>
    private IEnumerator WaitForSceneToFullySetup()
    {
        yield return null;
        yield return null;
        yield return null;
        if (Entrance.afterTestDrive)
        {
            _model.OnButtonGarageClick();
            _garageView.ShowCarsPanel();
            MarketNotificator.OnNotificationButtonClickAct(MarketNotificator.MarketNotificationButtonTypes.Cars);
        }
        if (Open_Cars_For_Full_Market)
        {
            Progress.statistics.countOfMarketVisits++;
            if (Progress.statistics.countOfMarketVisits%3==0)
            {
                _model.OnButtonGarageClick();
                _garageView.ShowCarsPanel();
                MarketNotificator.OnNotificationButtonClickAct(MarketNotificator.MarketNotificationButtonTypes.Cars);   
            }
            
        }
        yield return new WaitForSeconds(2);
        preloader.SetActive(false);
        // Raised after the preloader is hidden, so subscribers run once the menu is visible.
        OnSceneLoaded();
    }

    /// <summary>
    /// Detaches the handlers added in OnEnable and AttachEvents. Static actions would otherwise
    /// keep calling into this object after it is disabled or destroyed, and each re-enable would
    /// add a second copy of every handler.
    /// </summary>
    private void OnDisable()
	{
		RemoveEvents();
		if (pointerScroll != null)
		{
			pointerScroll.OnBeginScroll -= pointerScroll_OnBeginScroll;
			pointerScroll.OnEndScroll -= pointerScroll_OnEndScroll;
		}
        // Restores multi-touch when the menu goes away.
        Input.multiTouchEnabled = true;
        NewGarageCarsModel.OnSelectDeselectCarPreview-=OnSelectDeselectCarPreview;
	}

	private void pointerScroll_OnBeginScroll(int page)
	{
		OnSwipeStarted(page);
	}

	/// <summary>
	/// The scroller index is updated after OnSwipeEnded, so CloseCurrentPanel and IsSceneOpened see
	/// the page the swipe ended on.
	/// </summary>
	private void pointerScroll_OnEndScroll(int page)
	{
		OnSwipeEnded(page);

        interfacesScroller.currentIndex = page;
	}

    /// <summary>
    /// The mail button is visible only when the player is logged in with the social leaderboard and
    /// has at least one unique ask or send request. In every other case it is hidden.
    /// </summary>
    private void MailBtnCheck()
    {
        if (FBLeaderboard.IsUserLoggedIn==false)
        {
            _buttonMail.gameObject.SetActive(false);
        }
        else if (FBLeaderboard.IsUserLoggedIn==true && GetUniqueRequests().Count != 0)
        {
            _buttonMail.gameObject.SetActive(true);   
        }
        else
        {
            _buttonMail.gameObject.SetActive(false);
        }
    }
    

	/// <summary>
	/// Order matters: the model must be found and initialised before AttachEvents passes its
	/// methods as listeners. The counters are drawn before the first event arrives, and PreSetup
	/// comes last. The settings model is created only once, so re-enabling keeps the same instance.
	/// </summary>
	public void Init()
	{
		_model = GetComponent<InterfaceControllersModel>();
		_model.Init(this);
		if (_settingsModel == null)
			_settingsModel = new GarageSettingsModel(_settingsView, Progress.settings, settings => { });
        MailBtnCheck();

		_currentScene = _mapScene;


		OnCurrencyChanged();
		OnFuelChanged();

		AttachEvents();
		PreSetup();
	}

	/// <summary>
	/// Moves every side panel straight to its rolled-out pose without playing the motion. Each
	/// clip's time is set one second into the roll-out clip, played, sampled so the pose is applied
	/// at once, then stopped. The panels therefore start hidden until a page expands them.
	/// </summary>
	private void PreSetup()
	{
		var excludeAnim = "None";

		foreach (var block in _animationBlocks)
		{
			if(block.name == excludeAnim)
				continue;

			foreach (var anim in block.leftAnimations)
			{
				anim[animPanelLeftOut].time = 1;
				anim.Play(animPanelLeftOut);
				anim.Sample();
				anim.Stop(animPanelLeftOut);
			}

			foreach (var anim in block.rightAnimations)
			{
				anim[animPanelRightOut].time = 1;
				anim.Play(animPanelRightOut);
				anim.Sample();
				anim.Stop(animPanelRightOut);
			}
		}
	}

    /// <summary>
    /// Builds a new list on each call, with asks first and sends after. MailBtnCheck uses only its
    /// count.
    /// </summary>
    public List<FBRequest> GetUniqueRequests()
    {
        List<FBRequest> requestsList =new List<FBRequest>();
        requestsList.AddRange(FBMail.GetUniqueAsks());
        requestsList.AddRange(FBMail.GetUniqueSends());
        return requestsList;
    }
   

    public void MapAnim(string type)
    {
        _mapAnim.Play(type);
    }

    public void OfficeAnim(string type)
    {
        _officeAnim.Play(type);
    }

    public void GarageAnim(string type)
    {
        _garageAnim.Play(type);
    }

    public void PlayroomAnim(string type)
    {
        _playroomAnim.Play(type);
    }

    /// <summary>
    /// Any swipe first notifies all four views, then collapses the side panels and bottom button of
    /// the page given by index. An index outside 0 to 3 only triggers the notifications.
    /// </summary>
    private void OnSwipeStarted(int index)
    {
        NewGarageView.OnSomethingClicked();
        OfficeView.OnSomethingClicked();
        MapView.OnSomethingClicked();
        PlayroomView.OnSomethingClicked();
        switch (index)
		{
			case 0: StartAnimation("Map"); MapAnim(animButtonCollapse); break;
			case 1: StartAnimation("Garage"); GarageAnim(animButtonCollapse); break;
			case 2: StartAnimation("Office"); OfficeAnim(animButtonCollapse); break;
			case 3: StartAnimation("Playroom"); PlayroomAnim(animButtonCollapse); break;
		}
    }

	/// <summary>
	/// Handles landing on a page. It shows that page's one-time tutorial prompt, whose flag is
	/// saved in Progress.tutorial, fires its market notifications, expands its panels and button,
	/// and sets currentLocation. The Office page has no tutorial step. prevScene is stored last so
	/// the next call can tell whether the page changed.
	/// </summary>
	private void OnSwipeEnded(int index)
	{
        btn_FB.gameObject.SetActive(false);

		switch (index)
		{
			case 0:
                if(!Progress.tutorial.isMap)
		        {
			        tutorial.ShowBob("Map");
			        Progress.tutorial.isMap = true;
		        }
                btn_FB.gameObject.SetActive(false);
                StartAnimation("Map", true);
				currentLocation = Location.Map;
                MapAnim(animButtonExpand);
            break;
			case 1:
                if(!Progress.tutorial.isGarage)
		        {
			        tutorial.ShowBob("Garage");
			        Progress.tutorial.isGarage = true;
		        }
                if (!Open_Cars_For_Full_Market)
                {
                    // Counts a market visit only when arriving from a different page; a swipe that
                    // ends back on the garage is not counted again.
                    if(prevScene!=index)
                        Progress.statistics.countOfMarketVisits++;
                }

                // After the Garage notification, Upgrades also fires on the first garage visit of
                // this instance. Then either Cars or Upgrades fires, depending on which panel
                // NewGarageView reports as open.
                MarketNotificator.OnNotificationButtonClickAct(MarketNotificator.MarketNotificationButtonTypes.Garage);
			    if (!didClickOnGarageFirstTime)
			    {
			        MarketNotificator.OnNotificationButtonClickAct(MarketNotificator.MarketNotificationButtonTypes.Upgrades);
			        didClickOnGarageFirstTime = true;
			    }
			    if (NewGarageView.CarsOpened)
			    {
                    MarketNotificator.OnNotificationButtonClickAct(MarketNotificator.MarketNotificationButtonTypes.Cars);				        
			    }
			    else
			    {
                    MarketNotificator.OnNotificationButtonClickAct(MarketNotificator.MarketNotificationButtonTypes.Upgrades);				        
			    }
                StartAnimation("Garage", true);
				currentLocation = Location.Garage;
                GarageAnim(animButtonExpand);
                if (!Open_Cars_For_Full_Market)
                {
	                // Every third counted visit switches the garage to its cars panel. Example:
	                // the count goes from 8 to 9, and 9 % 3 == 0 swaps the upgrades panel out for
	                // cars.
	                if (Progress.statistics.countOfMarketVisits % 3 == 0)
	                {
		                _garageView.ReturnUpgradesPanel();
		                _garageView.ShowCarsPanel();
		                MarketNotificator.OnNotificationButtonClickAct(MarketNotificator.MarketNotificationButtonTypes.Cars);
	                }
                }

                break;
			case 2:
                
                // Mirrors the garage case: Guns fires on the first office visit, then Suits or
                // Guns fires depending on which panel OfficeView reports as open.
                MarketNotificator.OnNotificationButtonClickAct(MarketNotificator.MarketNotificationButtonTypes.Office);
                if (!didClickOnOfficeFirstTime)
                {
                    MarketNotificator.OnNotificationButtonClickAct(MarketNotificator.MarketNotificationButtonTypes.Guns);                    
                    didClickOnOfficeFirstTime = true;
                }
                if (OfficeView.IsSuitsOpened)
                {
                    MarketNotificator.OnNotificationButtonClickAct(MarketNotificator.MarketNotificationButtonTypes.Suits);    
                }
                else
                {
                    MarketNotificator.OnNotificationButtonClickAct(MarketNotificator.MarketNotificationButtonTypes.Guns);
                }
                StartAnimation("Office", true);
				currentLocation = Location.Office;

                OfficeAnim(animButtonExpand);
                break;
			case 3:
                if(!Progress.tutorial.isPlayroom)
		        {
			        tutorial.ShowBob("Playroom");
			        Progress.tutorial.isPlayroom = true;
		        }
                MarketNotificator.OnNotificationButtonClickAct(MarketNotificator.MarketNotificationButtonTypes.Playroom);
                StartAnimation("Playroom", true);
				currentLocation = Location.Playroom;

                PlayroomAnim(animButtonExpand);
                break;
		}
		prevScene = index;

	}

	public void ChangeKeyBankStance(bool suits)
	{
	}

	private void AnimateHardCode()
	{
		
	}

	/// <summary>
	/// Subscribes button clicks, mostly forwarding to the model, and the static hooks, with
	/// RemoveEvents undoing them. The test-race button is optional and is wired only when present.
	/// Also subscribes to leaderboard login, request loading and mail panel closing, each of which
	/// re-checks the mail button.
	/// </summary>
	private void AttachEvents()
	{
		_buttonAchievements.onClick.AddListener(_model.OnButtonAchievementsClick);
		_buttonLeaderboard.onClick.AddListener(_model.OnButtonLeaderboardClick);
		_buttonSettings.onClick.AddListener(_model.OnButtonSettingsClick);
		_buttonAddCurrency.onClick.AddListener(_model.OnButtonAddCurrencyClick);
		_buttonAddFuel.onClick.AddListener(_model.OnButtonAddFuelClick);
		_buttonChartBoost.onClick.AddListener(_model.OnButtonChartBoostClick);
		_buttonMap.onClick.AddListener(_model.OnButtonMapClick);
		_buttonGarage.onClick.AddListener(_model.OnButtonGarageClick);
		_buttonOffice.onClick.AddListener(_model.OnButtonOfficeClick);
        _buttonPlayroom.onClick.AddListener(_model.OnButtonPlayroomClick);
		_buttonRace.onClick.AddListener(_model.OnButtonRaceClick);
		if (_buttonRaceTest != null)
		{
			_buttonRaceTest.onClick.AddListener(_model.OnButtonRaceTestClick);
		}

        _buttonOpenSettings.onClick.AddListener(() =>
        {
            AdvertWrapper.JumpLeisureSubject();
        });

        _buttonHideSettings.onClick.AddListener(HidepanelSettings);

        _closePanelMenu.onClick.AddListener(HidepanelSettings);
        _closePanelMenu1.onClick.AddListener(HidepanelSettings);


        _buttonMail.onClick.AddListener(_model.OnbtnMailClick);

		OnChoosenLocationAct += OnChoosenLocationChanged;
		OnMailClickAct += OpenMail;
		OnCurrencyChangedAct += OnCurrencyChanged;
		OnNotEnoughtCurrencyAct += OnNotEnoughtCurrency;
		OnFuelChangedAct += OnFuelChanged;
		OnSwipeStartAct += OnSwipeStarted;
		OnSwipeEndAct += OnSwipeEnded;
		OnMiniGameStartedAct += OnMiniGameStarted;
		OnMiniGameFinishedAct += OnMiniGameFinished;
		OnReset += OnResetEvent;
		FBLeaderboard.OnUserLoggedIn += ShowMAiButton;
		mailBoxView.closeMailPanel += ShowMAiButton;
        FBLeaderboard.OnRequestsLoaded+=recLoad;
        ChangeKeyBankState += ChangeKeyBankStance;
	    OnPromoCodeRecieved += OnPromoCodeActionInvoked;

        btn_FB.onClick.AddListener(FbClick);


      
        float density = Screen.dpi / 160;
        // Shrinks the child named "Icon_place" to 35 by 35. The open-settings button is shown only
        // when AdvertWrapper.isXiuXian is true.
        AdvertWrapper.FindGameObject(_buttonOpenSettings.gameObject, "Icon_place").GetComponent<RectTransform>().sizeDelta=new Vector2(35,35); 
        _buttonOpenSettings.gameObject.SetActive(AdvertWrapper.isXiuXian);
	}


  

    public void FbClick()
    {
	    
    }

    private void CloseSetPanel()
    {
        HidepanelSettings();
    }

    /// <summary>
    /// Refreshes fuel, shows the cost of one start as "-N" and plays the decreaseFuel animation.
    /// The level is loaded only when that animation finishes.
    /// </summary>
    public void ShowAnim()
    {
        OnFuelChangedAct();
        _textFuel__.text = "-" + PriceConfig.instance.energy.eachStart.ToString();
        var anim = ActiveAnimation.Play(animfuel, "decreaseFuel", AnimationOrTween.Direction.Forward);
        anim.onFinished.Add(new EventDelegate(() =>
        {
            _model.LoadLevel();
        }));

    }

	/// <summary>
	/// Closes settings, marks the "Tank" suit as bought, switches to the office and lets the office
	/// view react to the received promo code.
	/// </summary>
	private void OnPromoCodeActionInvoked()
	{
		HidepanelSettings();
		Progress.Player.boughtSuits["Tank"] = true;
		
		_model.OnButtonOfficeClick();
		_officeView.OnPromoCodeRecieved();
	}

    /// <summary>
    /// Plays the click sound, hides both close buttons and plays the hide animation; the
    /// open-settings button reappears when the animation finishes. CloseSetPanel is then removed
    /// from every click source, and removing a delegate that was never added is a no-op in C#.
    /// </summary>
    void HidepanelSettings()
    {
        Audio.PlayAction(Audio.Action.OnClick);
        _closePanelMenu1.gameObject.transform.gameObject.SetActive(false);
        _closePanelMenu.gameObject.transform.gameObject.SetActive(false);
        var anim = ActiveAnimation.Play(_animationSettingsPanel, "hide_settings", AnimationOrTween.Direction.Forward);
        anim.onFinished.Add(new EventDelegate(() =>
        {
            
            _buttonOpenSettings.gameObject.SetActive(true);
        }));


        MapModel.OnSomethingClickedAct -= CloseSetPanel;
        NewGarageCarsModel.OnSomethingClick -= CloseSetPanel;
        NewGarageUpgradesModel.OnSomethingClick -= CloseSetPanel;
        OfficeSuitsModel.OnSomethingClick -= CloseSetPanel;
        OfficeGunsModel.OnSomethingClick -= CloseSetPanel;
        PlayroomModel.OnSomethingClickedAct -= CloseSetPanel;
        OnClickBtn -= CloseSetPanel;
    }
	/// <summary>
	/// Raises the static hooks rather than calling the methods directly, so every subscriber
	/// redraws, not just this instance.
	/// </summary>
	private void OnResetEvent()
	{
		OnCurrencyChangedAct();
		OnFuelChangedAct();
	}

    public void showMailTest()
    {
        _buttonMail.gameObject.SetActive(true);
    }

    void recLoad(List<FBRequest> obj) 
    {
        MailBtnCheck();
    }

    public void ShowMAiButton(bool isLoggedIn)
    {
        MailBtnCheck();
    }

    /// <summary>
    /// Together with OnMiniGameFinished, hides the objects in _objectsToHide while a mini game
    /// runs. Finishing refreshes the market and playroom notifications and replays the Playroom
    /// swipe-end, which expands its panels and sets currentLocation back to Playroom.
    /// </summary>
    private void OnMiniGameStarted()
	{
		foreach (var objectToHide in _objectsToHide)
		{
			objectToHide.SetActive(false);
		}
	}

	private void OnMiniGameFinished()
	{
        MarketNotificator.OnRefreshNotificationNeededAct();
        MarketNotificator.OnRefreshPlayroomNotificationNeededAct();

		foreach (var objectToHide in _objectsToHide)
		{
			objectToHide.SetActive(true);
		}
		// Location values follow the page indices, so Location.Playroom cast to int is 3.
		OnSwipeEnded((int)InterfaceControllersView.Location.Playroom);
	}

	/// <summary>
	/// With infinite energy the infinity icon replaces the count; the count text is still updated
	/// so it is correct when shown again.
	/// </summary>
	private void OnFuelChanged()
	{
		_infinityFuel.SetActive(Progress.gameEnergy.isInfinite);
		_textFuelCount.gameObject.SetActive(!Progress.gameEnergy.isInfinite);
		
		_textFuelCount.text = Progress.gameEnergy.energy.ToString();
	}

	private void OnChoosenLocationChanged(bool canRace)
	{
		SetupRaceButton(canRace);
	}

	/// <summary>
	/// Does nothing if the button is already in the requested state; otherwise it toggles the
	/// Button component and the closed overlay together.
	/// </summary>
	private void SetupRaceButton(bool canRace)
	{
		if (canRace)
		{
			if (_buttonRace.enabled)
				return;
			_buttonRace.enabled = true;
			_buttonRaceClosedGameObject.SetActive(false);
		}
		else
		{
			if (!_buttonRace.enabled)
				return;
			_buttonRace.enabled = false;
			_buttonRaceClosedGameObject.SetActive(true);
		}
	}

	/// <summary>
	/// Uses RemoveAllListeners on the chart-boost, mail and social buttons, which also clears
	/// listeners added by anything else.
	/// </summary>
	private void RemoveEvents()
	{
		_buttonAchievements.onClick.RemoveListener(_model.OnButtonAchievementsClick);
		_buttonLeaderboard.onClick.RemoveListener(_model.OnButtonLeaderboardClick);
		_buttonSettings.onClick.RemoveListener(_model.OnButtonSettingsClick);
		_buttonAddCurrency.onClick.RemoveListener(_model.OnButtonAddCurrencyClick);
		_buttonAddFuel.onClick.RemoveListener(_model.OnButtonAddFuelClick);
		_buttonChartBoost.onClick.RemoveAllListeners();
		_buttonMap.onClick.RemoveListener(_model.OnButtonMapClick);
		_buttonGarage.onClick.RemoveListener(_model.OnButtonGarageClick);
		_buttonOffice.onClick.RemoveListener(_model.OnButtonOfficeClick);
        _buttonPlayroom.onClick.RemoveListener(_model.OnButtonPlayroomClick);
		_buttonRace.onClick.RemoveListener(_model.OnButtonRaceClick);
		_buttonMail.onClick.RemoveAllListeners();

		OnChoosenLocationAct -= OnChoosenLocationChanged;
		OnMailClickAct -= OpenMail;
		OnCurrencyChangedAct -= OnCurrencyChanged;
		OnNotEnoughtCurrencyAct -= OnNotEnoughtCurrency;
		OnFuelChangedAct -= OnFuelChanged;
		OnSwipeStartAct -= OnSwipeStarted;
		OnSwipeEndAct -= OnSwipeEnded;
		OnMiniGameStartedAct -= OnMiniGameStarted;
		OnMiniGameFinishedAct -= OnMiniGameFinished;
		OnReset -= OnResetEvent;
		ChangeKeyBankState -= ChangeKeyBankStance;
	    OnPromoCodeRecieved -= OnPromoCodeActionInvoked;

        FBLeaderboard.OnRequestsLoaded -= recLoad;
        FBLeaderboard.OnUserLoggedIn -= ShowMAiButton;
        mailBoxView.closeMailPanel -= ShowMAiButton;
        btn_FB.onClick.RemoveAllListeners();
    }

    public void SetShades(bool show = true)
    {
        _shadesContainer.SetActive(show);
    }

	private void OnNotEnoughtCurrency()
	{
		_model.OnButtonAddCurrencyClick();
	}

    /// <summary>
    /// Currency and keys are redrawn every frame, so changes made without raising
    /// OnCurrencyChangedAct still show up.
    /// Fuel that came back is added too, which redraws its count.
    /// </summary>
    private void Update()
    {
		OnCurrencyChanged();        
		GameEnergy.Restore();
    }

    /// <summary>
    /// Called every frame from Update as well as from OnCurrencyChangedAct.
    /// </summary>
    private void OnCurrencyChanged()
	{
		_textCurrencyCount.text = Progress.game.currency.ToString();
		_textSilverKeys.text = Progress.game.silverKeys.ToString();
		_textGoldenKeys.text = Progress.game.goldenKeys.ToString();
	}

	public void ShowSettings()
	{
		_settingsModel.OpenSettings();
	}

	public void ShowConnectionWindow(bool isConnected)
	{
		StartCoroutine(InitDialogWindow(DialogWindowModel.DialogType.Connection, isConnected));
	}

	/// <summary>
	/// On first use, loads DialogCanvas additively and waits a frame so its objects exist before
	/// FindObjectOfType looks for DialogWindowView. The resulting model is cached for later calls.
	/// This variant also sets the connection panel to the isConnected state.
	/// </summary>
	private IEnumerator InitDialogWindow(DialogWindowModel.DialogType type, bool isConnected)
	{
		if (_dialogWindowModel == null)
		{
			Application.LoadLevelAdditive("DialogCanvas");
			yield return null;
			var objWindow = FindObjectOfType<DialogWindowView>().gameObject;
			var windowView = (IDialogWindowView) objWindow.GetComponent(typeof(IDialogWindowView));
			_dialogWindowModel = new DialogWindowModel(windowView);
		}
		_dialogWindowModel.SetPanel(type, true);
		_dialogWindowModel.SetConnectPanel(isConnected);
	}

	/// <summary>
	/// Closes the panels of the current page before the scroller moves, using its old index, then
	/// moves the pointer scroll to the same page so the two stay aligned.
	/// </summary>
	public void EnableScene(InterfaceScene newScene)
	{
		CloseCurrentPanel();
		interfacesScroller.GoToScene(newScene.index);
		pointerScroll.SetPageIndex(newScene.index);
	}


	/// <summary>
	/// Picks roll-in clips when show is true and roll-out clips otherwise. Example:
	/// StartAnimation("Map", true) plays left_pane_rollIn_01 on left animations and
	/// right_pane_rollIn_02 on right ones; "Garage" would use right_pane_rollIn_01. Every block
	/// with a matching name is animated, and a name matching no block does nothing.
	/// </summary>
	private void StartAnimation(string location, bool show = false)
	{
		var animState = show ? animPanelLeftIn : animPanelLeftOut;
		var animState1 = (location == "Playroom" || location == "Map") ? (show ? animPanelRightInPlayroom : animPanelRightOutPlayroom) : (show ? animPanelRightIn : animPanelRightOut);

		var animBlocks = _animationBlocks.Where((animBlock) => animBlock.name == location);
		foreach (var animBlock in animBlocks)
		{
			foreach (var anim in animBlock.leftAnimations)
			{
				anim.Play(animState);
			}
			
			foreach (var anim in animBlock.rightAnimations)
			{
				anim.Play(animState1);
			}
		}
	}

	private void ClosePanel(string location)
	{
		StartAnimation(location, false);
	}

	private void ShowPanel(string location)
	{
		StartAnimation(location, true);
	}

	/// <summary>
	/// Maps the scroller index 0 to 3 to the page names; any other index closes nothing.
	/// </summary>
	private void CloseCurrentPanel()
	{
		switch (interfacesScroller.currentIndex)
		{
			case 0: ClosePanel("Map"); break;
			case 1: ClosePanel("Garage"); break;
			case 2: ClosePanel("Office"); break;
            case 3: ClosePanel("Playroom"); break;
		}
	}

	public void ShowMapScene()
	{
		EnableScene(_mapScene);
	}

	public void ShowGarageScene()
	{
		EnableScene(_garageScene);
	}

	public void ShowOfficeScene()
	{
		EnableScene(_officeScene);
	}

    public void ShowPlayroomScene()
    {
        EnableScene(_playroomScene);
    }

	private void OpenMail()
	{
		ShowDialogWindow(DialogWindowModel.DialogType.Messages);
	}

	public void ShowDialogWindow(DialogWindowModel.DialogType type)
	{
		StartCoroutine(InitDialogWindow(type, null));
	}

	/// <summary>
	/// Same lazy load as the connection variant, but the close callback is passed only when the
	/// model is first created; on later calls it is ignored because the cached model is reused.
	/// </summary>
	private IEnumerator InitDialogWindow(DialogWindowModel.DialogType type, Action closeCallback = null)
	{
		if (_dialogWindowModel == null)
		{
			Application.LoadLevelAdditive("DialogCanvas");
			yield return null;
			var objWindow = FindObjectOfType<DialogWindowView>().gameObject;
			var windowView = (IDialogWindowView) objWindow.GetComponent(typeof(IDialogWindowView));
			_dialogWindowModel = new DialogWindowModel(windowView, closeCallback);
		}
		_dialogWindowModel.SetPanel(type, true);
	}

	/// <summary>
	/// Compares the scroller's current index with the page number for the given name; any unknown
	/// name returns false.
	/// </summary>
	public bool IsSceneOpened(string location)
	{
		switch (location)
		{
			case "Map": return interfacesScroller.currentIndex == 0;
			case "Garage": return interfacesScroller.currentIndex == 1;
			case "Office": return interfacesScroller.currentIndex == 2;
            case "Playroom": return interfacesScroller.currentIndex == 3;
		}
		return false;
	}

	/// <summary>
	/// Groups the left and right panel animations of one page under the location name used by
	/// StartAnimation.
	/// </summary>
	[Serializable]
	public class AnimationBlock
	{
		public string name;
		public Animation[] leftAnimations;
		public Animation[] rightAnimations;
	}

	/// <summary>
	/// Pairs a scroller page index with the back and front objects of that page; SetActive toggles
	/// both together.
	/// </summary>
	[Serializable]
	public class InterfaceScene
	{
		public int index;
		public GameObject backScene;
		public GameObject frontScene;

		public void SetActive(bool enable)
		{
			backScene.SetActive(enable);
			frontScene.SetActive(enable);
		}
	}

	/// <summary>
	/// Declared in page order, so each value's integer equals its scroller index.
	/// </summary>
	public enum Location
	{
		Map,
		Garage,
		Office,
		Playroom,
	}
}
