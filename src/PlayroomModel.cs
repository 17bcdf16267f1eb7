/*
 * Runs the playroom carousel. It keeps one index per visible slot into
 * ShopManager.instance.minigames, rotates the indexes on next and previous clicks, and pushes each
 * slot's type to PlayroomView. Clicking a slot updates achievement counters and starts the
 * matching minigame, hiding the playroom and raising
 * InterfaceControllersView.OnMiniGameStartedAct. GameMan and Hidden are loaded additively the
 * first time and reactivated through their cached roots afterwards, while Fortune reuses the
 * FortuneView found on first load. Subscriptions to OnSomethingClickedAct and the
 * mini-game-finished event exist only while the component is enabled.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PlayroomModel : MonoBehaviour {

	private PlayroomView _view;
    private FortuneView _fortuneView;
    /// <summary>
    /// Current indexes of items
    /// </summary>
    private List<int> _indexes = new List<int>();
    /// <summary>
    /// Current count of the items
    /// </summary>
    private int _countOfItems = 3;
    /// <summary>
    /// Count of all types
    /// </summary>
    private int _countOfTypes = 3;

    /// <summary>
    /// Action, that informs about some actions in panel (use it for crossing)
    /// </summary>
    public static System.Action OnSomethingClickedAct = delegate { };
    private void OnEnable()
	{
		OnSomethingClickedAct += ClearDescriptionsAndPreviews;
        InterfaceControllersView.OnMiniGameFinishedAct += OnMiniGameClosed;
    }
    private void OnMiniGameClosed()
    {
        // A difference of 0 leaves the indexes unchanged and only re-applies the current types to
        // every slot.
        this.ChangeIndexes(0);
    }
	private void OnDisable()
	{
		OnSomethingClickedAct -= ClearDescriptionsAndPreviews;
        InterfaceControllersView.OnMiniGameFinishedAct -= OnMiniGameClosed;
    }
    /// <summary>
    /// Initializes model (*void*)
    /// </summary>
    /// <param name="view"></param>
    public void Init(PlayroomView view)
	{
		this._view = view;
		// Slot i starts on type i; only the first _countOfItems entries of _indexes are read
		// elsewhere.
		for (var i = 0; i < this._countOfItems; i++)
			this._indexes.Add(i);

		this.ChangeIndexes(0);
	}

	/// <summary>
	/// Actions on the next button click (*void*)
	/// </summary>
	public void OnButtonNextClick()
	{
        Audio.PlayAction(Audio.Action.OnClick);
        this.ChangeIndexes(1);
	}

	/// <summary>
	/// Actions on the previous button click (*void*)
	/// </summary>
	public void OnButtonPreviousClick()
	{
        Audio.PlayAction(Audio.Action.OnClick);
        this.ChangeIndexes(-1);
	}

	public void ChangeIndexes(int difference)
	{
		for (var i = 0; i < this._countOfItems; i++)
		{
			this._indexes[i] += difference;
			// Wrap-around checks only the exact values -1 and _countOfTypes, so steps of -1, 0 or
			// 1 keep each index within 0 to _countOfTypes-1. With three types, 0,1,2 moved by +1
			// becomes 1,2,0, and moved by -1 becomes 2,0,1.
			if (this._indexes[i] == -1)
				this._indexes[i] = this._countOfTypes - 1;
			if (this._indexes[i] == this._countOfTypes)
				this._indexes[i] = 0;
		}

		for (var i = 0; i < this._countOfItems; i++)
		{
			// ShopManager.instance.minigames must hold at least _countOfTypes entries, and their
			// names must match the strings that SetItemType and OnItemClick compare against.
			var type = ShopManager.instance.minigames[this._indexes[i]].name;
			this._view.SetItem(i, type, this);
		}
	}

    public GameObject gameManRoot;
    public GameObject hiddenRoot;

    public void StartGameMan()
    {
        StartCoroutine(HidePanels(() =>
        {
            if (gameManRoot != null)
            {
                gameManRoot.gameObject.SetActive(true);
            }
            else
            {
                Application.LoadLevelAdditive("GameMan");
            }
        }, "GameManRoot"));
    }
    public void StartHidden()
    {
        StartCoroutine(HidePanels(() =>
        {
            if (hiddenRoot != null)
            {
                hiddenRoot.gameObject.SetActive(true);
            }
            else
            {
                Application.LoadLevelAdditive("Hidden");
            }
        }, "HiddenRoot"));
    }

    /// <summary>
    /// The panel is hidden and the start event raised, then after 0.25 s the callback shows or
    /// loads the minigame. One more frame passes so an additively loaded scene's objects exist
    /// before GameObject.Find caches the root; the cached root makes later starts take the
    /// SetActive path.
    /// </summary>
    IEnumerator HidePanels(Action callback, string rootObjectName)
    {
        _view.HidePanel();
        InterfaceControllersView.OnMiniGameStartedAct();
        yield return new WaitForSeconds(0.25f);
        callback();
        yield return 0;

        if (rootObjectName == "HiddenRoot")
        {
            hiddenRoot = GameObject.Find(rootObjectName);
        }
        else if (rootObjectName == "GameManRoot")
        {
            gameManRoot = GameObject.Find(rootObjectName);
        }
    }

	public void StartFortune()
	{
        _view.HidePanel();
        InterfaceControllersView.OnMiniGameStartedAct();
        if (_fortuneView == null)
        {
            StartCoroutine(LoadFortuneView());
        }
        else
        {
            _fortuneView.Show(()=> {});
        }
    }

    IEnumerator LoadFortuneView()
    {
        // The found FortuneView is cached, so later StartFortune calls show it directly instead of
        // loading the scene again.
        Application.LoadLevelAdditive(Game.Scene.Fortune.ToString());
        yield return null;

        _fortuneView = FindObjectOfType<FortuneView>();
        _fortuneView.Show(() => { });
    }

    public void OnItemClick(string type)
    {
        if (InterfacesScroller.ButtonClickIsBlocked())
            return;
        
        Audio.PlayAction(Audio.Action.OnClick);
        switch (type)
        {
            case "Fortune":
                // Fortune counts toward Achievs[0], GameMan toward Achievs[2] and Hidden toward
                // Achievs[1]. Only the first of the three current achievement slots whose name
                // matches is incremented.
                if (Progress.achievements.CurrentAchName1 == AchievementsNew_Config.instance.Achievs[0].Name) Progress.achievements.CounterAch1++;
                else if (Progress.achievements.CurrentAchName2 == AchievementsNew_Config.instance.Achievs[0].Name) Progress.achievements.CounterAch2 += 1;
                else if (Progress.achievements.CurrentAchName3 == AchievementsNew_Config.instance.Achievs[0].Name) Progress.achievements.CounterAch3 += 1;
                StartFortune();
                break;
            case "GameMan":
                if (Progress.achievements.CurrentAchName1 == AchievementsNew_Config.instance.Achievs[2].Name) Progress.achievements.CounterAch1++;
                else if (Progress.achievements.CurrentAchName2 == AchievementsNew_Config.instance.Achievs[2].Name) Progress.achievements.CounterAch2 += 1;
                else if (Progress.achievements.CurrentAchName3 == AchievementsNew_Config.instance.Achievs[2].Name) Progress.achievements.CounterAch3 += 1;
                StartGameMan();
                break;
            case "Hidden":
                if (Progress.achievements.CurrentAchName1 == AchievementsNew_Config.instance.Achievs[1].Name) Progress.achievements.CounterAch1++;
                else if (Progress.achievements.CurrentAchName2 == AchievementsNew_Config.instance.Achievs[1].Name) Progress.achievements.CounterAch2 += 1;
                else if (Progress.achievements.CurrentAchName3 == AchievementsNew_Config.instance.Achievs[1].Name) Progress.achievements.CounterAch3 += 1;
                StartHidden();
                break;
            default: break;
        }
    }
    
    public void ClearDescriptionsAndPreviews()
    {
        this.HideAllDescriptions(null);
    }

    /// <summary>
    /// Hides all descriptions on tier (*void*)
    /// </summary>
    public void HideAllDescriptions(PlayroomItemController exclude = null)
	{
		// Each container's description is shown only if it is exclude, so passing null hides all
		// of them.
		for (var i = 0; i < this._countOfItems; i++)
			this._view.GetContainers()[i].description.SetActive(this._view.GetContainers()[i] == exclude);
	}

	/// <summary>
	/// Action on the button description's click (*void*)
	/// </summary>
	public void OnButtonDescriptionClick(PlayroomItemController container, string type)
	{
        Audio.PlayAction(Audio.Action.OnClick);
        this._view.ChangeDescription(container, type);
		// The toggle runs first, so the others are hidden only when this one has just been opened;
		// closing it leaves the rest alone.
		if (container.description.activeSelf)
		{
			this.HideAllDescriptions(container);
		}
	}
}
