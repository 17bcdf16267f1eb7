/*
 * Unity UI side of the garage settings panel. Init takes the model and hooks each button to a
 * model handler, and the model then calls the Set methods here to switch panels, icons and labels.
 * The credits text is built from rich-text strings and scrolls upward every frame until it is
 * tapped. While enabled, the component listens for the leaderboard login event and shows a
 * connection dialog, loading that dialog's scene on first use. Enough taps on a cheat button while
 * the credits are open start a debug module.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Collections;
using Lorvizo.Social;

public class GarageSettingsView : MonoBehaviour
{
    [SerializeField]
    private Button _settingsBtn;
    [SerializeField]
    private Button _musicBtn;
    [SerializeField]
    private Button _soundBtn;
    [SerializeField]
    private Button _creditsBtn;
    [SerializeField]
    private Button _resetBtn;
    [SerializeField]
    private Button _resetBtnYes;
    [SerializeField]
    private Button _resetBtnNo;
    [SerializeField]
    private Button _restoreBtn;
    [SerializeField]
    private Button _facebookBtn;
    [SerializeField]
    private Button _closeBtn;
    [SerializeField]
    private GameObject _mainSettingsPanel;
    [SerializeField]
    private GameObject _settingsContent;
    [SerializeField]
    private GameObject _creditsContent;
    [SerializeField]
    private Text _captionText;
    [SerializeField]
    private Text _creditsText;
    [SerializeField]
    List<Animation> _resetAnimList = new List<Animation>();
    [SerializeField]
    private List<Image> _musicIcons = new List<Image>();
    [SerializeField]
    private List<Image> _soundIcons = new List<Image>();
    
	[SerializeField]
	private GameObject restoreWindow;
	[SerializeField]
	private GameObject restoreWindowSuccess;
	[SerializeField]
	private GameObject restoreWindowFailed;

    public float _speed = 0.5f;

    private GarageSettingsModel _controller;

    /// <summary>
    /// _creditsOpen gates both the auto-scroll and the cheat tap counter. _progressReseted keeps
    /// the cleared reset button from being restored and is never set back to false.
    /// </summary>
    bool _creditsOpen = false;
    bool _progressReseted = false;
    /// <summary>
    /// The credits text starts at the negative of this y value and scrolls until its y passes it.
    /// </summary>
    const float CreditsTextPosY = 345;	
    private string TeamText
    {
        get
        {
            string ni = "\n";
            string res = string.Empty;

            var copyright = "<color=#2472B6>COPYRIGHT 2015 BY LORVIZO S.A.</color>";
            var gameDevelopedBy = "<color=#2472B6>GAME DEVELOPED BY LORVIZO S.A.</color>";

            var producers = "\n<color=#2472B6>PRODUCERS</color>\n";
            var programming = "\n<color=#2472B6>PROGRAMMING</color>\n";
            var art = "\n<color=#2472B6>ART</color>\n";
            var levelDesign = "\n<color=#2472B6>LEVEL DESIGN</color>\n";
            var musicAndSound = "\n<color=#2472B6>MUSIC & SOUND</color>\n";
            var testers = "\n<color=#2472B6>TESTERS</color>\n";

            var producersT = "ALEX REED\n JANE MORROW\n PETER LANE\n TOM HOLT";
            var programmingT = "DAN FORD\n SAM PRICE\n OWEN HART\n EVAN COLE";
            var artT = "MARY STONE\n OLIVER BANKS\n SARAH WELLS";
            var levelDesignT = "OSCAR REEVES\n MAX MILLER";
            var musicAndSoundT = "ANDY MASON\n LORVIZO S.A.";
            var testersT = "ANNA KING\n LEO PARKS\n OLIVER MARSH\n EVAN KNOX\n VICTOR LANG\n OLLIE TATE\n BEN CARTER\n VINCE OAKS\nMIKE SHAW\n ERIC POOLE\n MARK BROWN";

            var site = "<color=#2472B6>WWW.LORVIZO.EXAMPLE</color>";

            res = ni + copyright + ni + gameDevelopedBy
                   + ni + producers + producersT + ni + programming + programmingT + ni + art + artT
                   + ni + levelDesign + levelDesignT + ni + musicAndSound + musicAndSoundT + ni + testers + testersT
                   + ni + site;

            return res;
        }
    }

    public void Init(GarageSettingsModel controller)
    {
        _controller = controller;
        AttachEvents();
    }

    /// <summary>
    /// Showing the panel also shows the settings content, which resets the caption and the reset
    /// buttons.
    /// </summary>
    public void SetSettingsPanel(bool enable)
    {
        _mainSettingsPanel.SetActive(enable);
        SetSettingsContent(enable);
    }

    /// <summary>
    /// At least two icons are needed. Index 0 shows for true and index 1 for false, so exactly one
    /// is active after the call.
    /// </summary>
    public void SetMusicBtn(bool toggle)
    {
        if (toggle)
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
    /// Hiding only deactivates the content and leaves the caption unchanged. Showing sets the
    /// caption and, unless progress was cleared, puts the plain reset button back in place of the
    /// yes/no pair.
    /// </summary>
    public void SetSettingsContent(bool enable)
    {
        _settingsContent.SetActive(enable);

        if (enable)
        {
            _captionText.text = "SETTINGS";
            if (!_progressReseted)
            {
                SetResetBtn(false);
            }
        }
    }

    /// <summary>
    /// The caption becomes CREDITS even when disabling. OnCloseClick calls SetSettingsContent(true)
    /// right after, which restores the caption. Every call moves the text back to its start.
    /// </summary>
    public void SetCredits(bool enable)
    {
        _creditsContent.SetActive(enable);
        _captionText.text = "CREDITS";
        _creditsText.text = TeamText;

        _creditsOpen = enable;
        ResetCreditsScroll ();
    }

    public void ShowResetConfirmBtns()
    {
        _resetBtn.gameObject.SetActive(false);
        _resetBtnYes.gameObject.SetActive(true);
        _resetBtnNo.gameObject.SetActive(true);
        foreach (Animation anim in _resetAnimList)
        {
            anim.Play();
        }
    }

    bool _isCreditsClicked = false;
    float _moveDelta = 0;

    /// <summary>
    /// A tap stops the scroll until the next SetCredits clears the flag through ResetCreditsScroll.
    /// </summary>
    public void OnCreditsScrollClick()
    {
        if (!_isCreditsClicked) {
            _isCreditsClicked = true;
        }
    }

    /// <summary>
    /// true turns the reset button into a disabled "CLEARED" label with no transition and sets
    /// _progressReseted. false only hides the yes/no pair and shows the reset button.
    /// </summary>
    public void SetResetBtn(bool eneble)
    {
        if (eneble)
        {
            _resetBtnYes.gameObject.SetActive(false);
            _resetBtnNo.gameObject.SetActive(false);
            _resetBtn.gameObject.SetActive(true);
            _resetBtn.transition = Selectable.Transition.None;
            _resetBtn.GetComponentInChildren<Image>().color = new Color32(9, 92, 185, 255);
            _resetBtn.interactable = false;
            _resetBtn.GetComponentInChildren<Text>().text = "CLEARED";
            _progressReseted = true;
        }
        else
        {
            _resetBtnYes.gameObject.SetActive(false);
            _resetBtnNo.gameObject.SetActive(false);
            _resetBtn.gameObject.SetActive(true);
        }
    }

    public void SetFacebookBtn(bool login)
    {
        _facebookBtn.GetComponentInChildren<Text>().text = !login
            ? "LOG IN" : "LOG OUT";
    }

    private void AttachEvents()
    {
        _closeBtn.onClick.AddListener(_controller.OnCloseClick);
        _musicBtn.onClick.AddListener(_controller.OnMusicClick);
        _soundBtn.onClick.AddListener(_controller.OnSoundClick);
        _creditsBtn.onClick.AddListener(_controller.OnCreditsClick);
        _resetBtn.onClick.AddListener(_controller.OnResetClick);
        _resetBtnYes.onClick.AddListener(_controller.OnResetYesClick);
        _resetBtnNo.onClick.AddListener(_controller.OnResetNoClick);
        _restoreBtn.onClick.AddListener(_controller.OnRestoreClick);
        _facebookBtn.onClick.AddListener(_controller.OnFacebookClick);
        // The cheat button is optional, and Unity's object check skips it when it is not assigned.
        if (CheatButton) CheatButton.onClick.AddListener(CheackCheat);
    }

    public Text fbLoginRewardText;

    void OnEnable()
    {
        System.Action<Progress.Settings> callBack = settings => { };
        if (fbLoginRewardText != null) {
            fbLoginRewardText.text = PriceConfig.instance.facebook.amountPrefix + PriceConfig.instance.facebook.FirstLoginReward.ToString();
        }
		// The handler is removed in OnDisable, so it is not left on the static event after the
		// panel is disabled.
		Lorvizo.Social.FBLeaderboard.OnUserLoggedIn += OnFBLoggedIn;
		StartCoroutine(waitInitFB());
    }

    void OnDisable()
    {
		Lorvizo.Social.FBLeaderboard.OnUserLoggedIn -= OnFBLoggedIn;
	}

	IEnumerator waitInitFB() {
		while (!Lorvizo.Social.FBLeaderboard.IsFBInited) {
			yield return null;
		}
	}

    void OnFBLoggedIn(bool isLogged) {
        ShowConnectionWindow(isLogged);
    }

	void Update()
	{
        MoveCreditsScroll();
    }

    [SerializeField]
    private UnityEngine.UI.Button CheatButton;
    private DialogWindowModel _dialogWindowModel;

    /// <summary>
    /// Taps count only while the credits are open. The 15th tap and every one after it call
    /// OpenDebug.
    /// </summary>
    private void CheackCheat()
    {
        if (_creditsOpen)
        {
            cheatCounter++;
            if (cheatCounter >= 15) OpenDebug();
        }
    }

    private int cheatCounter = 0;

    /// <summary>
    /// Taps count only with the credits open, so the first OnCloseClick returns to settings. The
    /// second then hides the panel and runs the model's callback.
    /// </summary>
    private void OpenDebug()
    {
        Lorvizo.DebugModule.DebugFacade.Init();
        Lorvizo.DebugModule.DebugFacade.CustomAction = SyveLixCheats.CreateCheats;
        _controller.OnCloseClick();
        _controller.OnCloseClick();
    }

    /// <summary>
    /// Speed grows each frame, because _moveDelta gains 0.0005 per frame and is added to y. After
    /// 100 frames the text has moved 0.0005·5050, about 2.5 units. The step size depends on the
    /// frame rate, not on time.
    /// </summary>
    private void MoveCreditsScroll() {
        if (_creditsOpen && !_isCreditsClicked) {
            Vector3 localPos = _creditsText.transform.localPosition;
            if (localPos.y <= CreditsTextPosY) {
                _moveDelta += (float)0.0005;
                _creditsText.transform.localPosition = new Vector3(_creditsText.transform.localPosition.x, _creditsText.transform.localPosition.y + _moveDelta);
            }          
        }
    }

    private void ResetCreditsScroll() {
        _moveDelta = 0;
        _isCreditsClicked = false;
        _creditsText.transform.localPosition = new Vector3(_creditsText.transform.localPosition.x, -CreditsTextPosY);
    }

    public void ShowConnectionWindow(bool isConnected)
    {
        StartCoroutine(InitDialogWindow(DialogWindowModel.DialogType.Connection, isConnected));
    }
    
    /// <summary>
    /// The dialog scene is loaded additively only on first use. Waiting one frame lets its objects
    /// exist before FindObjectOfType runs. The model is then kept and reused by later calls.
    /// </summary>
    IEnumerator InitDialogWindow(DialogWindowModel.DialogType type, bool isConnected)
    {
        if (_dialogWindowModel == null)
        {
            Application.LoadLevelAdditive("DialogCanvas");
            yield return 0;
            var window = FindObjectOfType<DialogWindowView>().gameObject;
            IDialogWindowView windowView = (IDialogWindowView) window.GetComponent(typeof(IDialogWindowView));
            _dialogWindowModel = new DialogWindowModel(windowView, null);                      
        }
        _dialogWindowModel.SetPanel(type, true);
        _dialogWindowModel.SetConnectPanel(isConnected);
    }
	
	/// <summary>
	/// Exactly one of the success and failed windows is active inside the shown restore window.
	/// </summary>
	public void SetRestoreWindow(bool isRestored)
	{
		restoreWindowFailed.SetActive(!isRestored);
		restoreWindowSuccess.SetActive(isRestored);
		restoreWindow.SetActive(true);
	}

	public void CloseRestoreWindow()
	{
		restoreWindow.SetActive(false);
	}
}
