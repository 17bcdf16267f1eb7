/*
 * Controls one playroom slot. SetItemType shows the visuals for the selected minigame type,
 * SetupItem binds the play and description buttons to PlayroomModel, and Update refreshes
 * availability every frame. GameMan and Hidden read their cooldowns from MiniGamesTimerManager and
 * show a mm:ss countdown with a filling progress bar while locked. Fortune is playable while candy
 * is non-zero; with no candy, it becomes playable again only after 180 seconds since
 * Progress.game.lastVideoWatchedTime. UpdateContent flips between the play button and the timer,
 * and reports whether the countdown still needs drawing.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
public class PlayroomItemController : MonoBehaviour {

	/// <summary>
	/// Groups the GameObjects shown for one minigame type; name is matched against the string
	/// passed to SetItemType.
	/// </summary>
	[Serializable]
	public class ItemType
	{ 
		[SerializeField] public string name = string.Empty;
		[SerializeField] public GameObject[] items = new GameObject[0];
	}
    [SerializeField] private Button _buttonPlay;
    [SerializeField] private Button _buttonDescription;
    [SerializeField] private GameObject _playCaption;
    [SerializeField] private GameObject _timerObject;
    [SerializeField] private Text _timerText;
    [SerializeField] public GameObject description;
	[SerializeField] public Image _progressBar;
	public ItemType[] types;
    /// <summary>
    /// This format has no year, unlike the timer managers' format. ParseExact fills in the current
    /// year, so a time saved in late December reads as months ahead once the year changes; such a
    /// time is moved back a year.
    /// </summary>
    private const string dateFormat = "dd.MM HH:mm:ss";
    private const int secondsToWait = 180;
    private const string timeFormat = "mm:ss";
    private string currentType = "none";

    /// <summary>
    /// Sets type of item
    /// </summary>
    /// <param name="type"></param>
    public void SetItemType(string type)
	{
        this.currentType = type;
		for (int i = 0; i < types.Length; i++)
		{
			// Objects of every other type are disabled, so a type name with no matching entry
			// leaves the slot showing nothing.
			var isNeeded = types[i].name == type;
			foreach (GameObject t in types[i].items)
			{
				t.SetActive(isNeeded);
            }
		}
	}
    public void Update()
    {
        if (currentType == "GameMan")
        {
            UpdateGameMan();
        }
        else if(currentType == "Hidden")
        {
            UpdateHidden();
        }

        if (currentType == "Fortune")
        {
            CheckFortune();
        }
    }
    private bool CheckAvailable()
    {
        var lastPlayTime = Progress.game.lastVideoWatchedTime;
        if (String.IsNullOrEmpty(lastPlayTime))
        {
            return true;
        }
        DateTime? dateTime = System.DateTime.ParseExact(lastPlayTime, dateFormat, System.Globalization.CultureInfo.InvariantCulture);
        if (dateTime.Value > DateTime.Now)
        {
            dateTime = dateTime.Value.AddYears(-1);
        }
        var timeSpan = DateTime.Now - dateTime.Value;
        if (timeSpan.TotalSeconds >= secondsToWait)
        {
            return true;
        }

        return false;
    }
    public void CheckFortune()
    {
        if (currentType != "Fortune") return;
        // With candy left the slot is always playable. With none, the 180-second wait decides, and
        // the timer text shows the localized NO CANDIES entry instead of a countdown.
        if (Progress.game.candy == 0)
        {
            if (CheckAvailable())
            {
                _progressBar.fillAmount = 1f;
                UpdateContent(true);
            }
            else
            {
                _progressBar.fillAmount = 0f;
                string text;
                SmartLocalization.LocalizationManagerSyveLix.instance.currentlyLanguageDatabase.TryGetValue("NO CANDIES", out text);
                _timerText.text = text;
                UpdateContent(false);
            }
        }
        else 
        {
            _progressBar.fillAmount = 1f;
            UpdateContent(true);
        }   
    }
    public void UpdateGameMan()
    {
        bool canPlayNow = MiniGamesTimerManager.Instance.CanPlayGameMan();
        // The countdown is drawn only when UpdateContent returns false, meaning play is locked and
        // the timer was already visible; on the frame the slot switches to locked, drawing is
        // skipped. Example: 600 s needed and 300 left gives a fill of 1.01 - 0.5 = 0.51.
        if (!UpdateContent(canPlayNow))
        {
            SetTime(MiniGamesTimerManager.Instance.TimeLeftForGameMan());
            _progressBar.fillAmount = 1.01f - (float)(MiniGamesTimerManager.Instance.TimeLeftForGameMan() / MiniGamesTimerManager.Instance.timeNeededForGameMan);
        }
    }
    public void UpdateHidden()
    {
        bool canPlayNow = MiniGamesTimerManager.Instance.CanPlayHidden();
        if (!UpdateContent(canPlayNow))
        {
            SetTime(MiniGamesTimerManager.Instance.TimeLeftForHidden());
            _progressBar.fillAmount = 1.01f - (float)(MiniGamesTimerManager.Instance.TimeLeftForHidden() / MiniGamesTimerManager.Instance.timeNeededForHidden);
        }
    }
    /// <summary>
    /// Returns false only when play is locked and the timer is already visible; switching either
    /// way, or staying playable, returns true. The playroom notification refresh fires only on the
    /// switch to playable.
    /// </summary>
    public bool UpdateContent(bool canPlayNow)
    {
        if(canPlayNow)
        {
            if(_buttonPlay.gameObject.activeSelf == false)
            {
                _buttonPlay.gameObject.SetActive(true);
                _playCaption.SetActive(true);
                _timerObject.SetActive(false);
                MarketNotificator.OnRefreshPlayroomNotificationNeededAct();
                return true;
            }
        }
        else
        {
            if(_buttonPlay.gameObject.activeSelf == true)
            {
                _buttonPlay.gameObject.SetActive(false);
                _playCaption.SetActive(false);
                _timerObject.SetActive(true);
                return true;
            }
            else
            {
                return false;
            }
        }
        return true;
    }
    public void SetupItem(string type, PlayroomModel model)
    {
        this._buttonPlay.onClick.RemoveAllListeners();
        this._buttonPlay.onClick.AddListener(() => model.OnItemClick(type));
        this._buttonDescription.onClick.RemoveAllListeners();
        this._buttonDescription.onClick.AddListener(() => model.OnButtonDescriptionClick(this, type));
    }
    public void SetTime(double time)
    {
        // DateTime ticks are 100 ns, so seconds times 10,000,000 builds a time of day. After
        // truncation, 125.7 s shows as 02:05. Only the minute and second parts are printed, so
        // 3700 s shows as 01:40.
        _timerText.text = new DateTime((int)time * 10000000L).ToString(timeFormat);
    }
}
