/*
 * Runs one round of a hidden-object search. It collects scene objects whose names contain "Item",
 * groups them by a type parsed from each name, picks three task types by weighted chance, leaves
 * one random instance of each task type visible, and wires clicks on those to OnItemFound. Finding
 * three ends the round as a win. When the shared timer runs out, the game either offers one
 * video-funded time extension or, once that is used, closes as a timeout. Closing grants rewards
 * for found items, records the play time and runs view animations after flying pickups have
 * landed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Lorvizo.Analytics;
using Lorvizo;

public class HiddenLogic : MonoBehaviour
{

    private HiddenView _hiddenView;
    private List<Transform> _items = new List<Transform>();
    private List<HiddenConfig.HiddenItemType> _typesForTasks = new List<HiddenConfig.HiddenItemType>();
    private Transform _itemsContainer;
    private Dictionary<string, List<HiddenItem>> _hiddenItemsDictionary = new Dictionary<string, List<HiddenItem>>();

    [SerializeField] private HiddenConfig _hiddenConfig;
    [SerializeField] private HiddenInGameTimer _hiddenTimer;
    private int _tasksCompleted = 0;
    private int _countOfTasks = 3;

    private bool _boughtTimeAlready = false;

    private List<HiddenItem> _allItemsForTasks = new List<HiddenItem> ();
    private bool _isWinAnimGoing = false;

    public bool gameIsVideo = false;
    bool gameIsActive = true;

    private bool _gameIsFinished = false;

    public bool _sockInGame = false;

    /// <summary>
    /// One scene instance: its full object name, its config type (null when the parsed type has no
    /// config entry) and the clickable object.
    /// </summary>
    public class HiddenItem
    {
        public string name;
        public HiddenConfig.HiddenItemType type;
        public GameObject gameObject;
    }

    private void OnEnable()
    {
        AdsManagerForAdMob.instance.RequestRewardedVideo ();
        Audio.PlayAction(Audio.Action.OnMusicGameMan);
    }

    private void Update()
    {
        
    }

    private List<HiddenItem> rewardedItems = new List<HiddenItem>();

    /// <summary>
    /// Must run before play: it rebinds the timer callbacks to this round, resets per-round flags
    /// and the static count of items in flight, then builds the round through SetupGame.
    /// </summary>
    public void Init(HiddenView hiddenView, Transform itemsContainer)
    {
        HiddenCollectedItemController.objectsAreComing = 0;

        _hiddenView = hiddenView;
        _itemsContainer = itemsContainer;

        _hiddenTimer.OnTimeOverAct = OnTimeOver;
        _hiddenTimer.OnTimeChangedAct = _hiddenView.UpdateTimerText;
        _hiddenTimer.SetWhiteColor();

        rewardedItems.Clear();

        _allItemsForTasks.Clear ();

        gameIsActive = true;
        _gameIsFinished = false;

        _sockInGame = false;

        noNeedForSecondAnim = false;

        SetupGame();
    }

    /// <summary>
    /// The first expiry shows the finish window, from which BuyTime can extend the round; once time
    /// has been bought, expiry closes the game directly as a timeout with the task bar shown.
    /// </summary>
    private void OnTimeOver()
    {
        gameIsActive = false;
        _gameIsFinished = true;
        _hiddenTimer.StopMusic ();
        if (_boughtTimeAlready)
        {
            CloseGame(false, true, true);
        }
        else
        {
            _hiddenView.ShowFinishWindow();
        }
    }

    private void OnGameFinished()
    {
        _gameIsFinished = true;
        CloseGame(win : true);
    }

    /// <summary>
    /// Stores the current local time as text in the pattern year.day.month hour:minute:second with
    /// invariant culture, so any reader needs that same pattern.
    /// </summary>
    public void SetTime()
    {
        string format = "yyyy.dd.MM HH:mm:ss";
        Progress.game.lastHiddenPlayedDate = DateTime.Now.ToString(format, System.Globalization.CultureInfo.InvariantCulture);
    }


    /// <summary>
    /// Grants the reward for every item found this round, saves the play time, stops the timer and
    /// hands the view sequence to WaitForGameToClose; an exception in any of these steps is caught
    /// and ends the call.
    /// </summary>
    public void CloseGame(bool win = false, bool timeOut = false, bool tasksBarActive = false)
    {
        try
        {
            foreach(HiddenItem hiddenItem in rewardedItems)                     
                GetReward(hiddenItem);
            SetTime();
            _hiddenTimer.StopTimer();
            StartCoroutine(WaitForGameToClose(win, timeOut, tasksBarActive));
        } catch(Exception e)
        {
        }
    }

    public void OnLeaveGameClick()
    {
        if (_gameIsFinished)
            return;

        Audio.PlayAction(Audio.Action.OnClick);
        _hiddenView.ShowLeaveGameWindow(true);
        _hiddenTimer.StopTimer();
        gameIsActive = false;
    }

    public void OnDeclineLeaveClick()
    {		
        Audio.PlayAction(Audio.Action.OnClick);
        _hiddenView.ShowLeaveGameWindow(false);
        _hiddenTimer.StartTimer(false);
        gameIsActive = true;
    }

    public void OnLeaveGameConfirmed()
    {
        Audio.PlayAction(Audio.Action.OnClick);
        CloseGame(false, false, false);
        gameIsActive = false;
    }

    /// <summary>
    /// Polls each frame until no collected item is still flying, then plays the ending. A win shows
    /// the cleared message and sends gold. A timeout shows tasks or resources, reveals the
    /// not-found items and sends gold. The _isWinAnimGoing loops wait for the view's completion
    /// callback.
    /// </summary>
    private IEnumerator WaitForGameToClose(bool win = false, bool timeOut = false, bool tasksBarActive = true)
    {
        while (true)
        {
            if (HiddenCollectedItemController.objectsAreComing == 0)
            {
                if (win)
                {
                    _hiddenView.ShowSceneClearedMessage();
                }

                if (win || timeOut)
                {                
                    yield return new WaitForSeconds(1f);
                }             

                if (win)
                {
                    _isWinAnimGoing = true;

                    _hiddenView.StartCoroutine(_hiddenView.SendGoldToCollector(() => _isWinAnimGoing = false, true));

                    while (_isWinAnimGoing)
                        yield return null;
                        
                }
                else if (timeOut)
                {
                    _isWinAnimGoing = true;

                    if (tasksBarActive)
                    {
                        _hiddenView.ShowTasksAndResources();
                        if (!noNeedForSecondAnim)
                        {
                            _hiddenView.PlayRewardAnimation(false);
                        }
                        yield return new WaitForSeconds(0.5f);
                    }
                    else
                    {
                        _hiddenView.ShowResources();
                        yield return new WaitForSeconds(0.5f);
                    }
                                      
                    yield return _hiddenView.StartCoroutine(_hiddenView.ShowNotFoundItems(_allItemsForTasks));
                    
                    _hiddenView.StartCoroutine(_hiddenView.SendGoldToCollector(()=> _isWinAnimGoing = false, false));

                    while (_isWinAnimGoing)
                        yield return null;

                    yield return new WaitForSeconds(1f);
                }
                _isWinAnimGoing = false;

                // A plain leave, with neither win nor timeout, comes straight here and closes
                // after half a second; a win leaves the view open.
                if (!win)
                {
                    yield return new WaitForSeconds(0.5f);
                    _hiddenView.CloseGame();
                    yield break;
                }
                break;
            }


            yield return null ;
        }
    }

    /// <summary>
    /// Items must be scanned before grouping, and tasks must be chosen before filtering and button
    /// setup, because both of those steps read _typesForTasks.
    /// </summary>
    public void SetupGame()
    {
        _boughtTimeAlready = false;

        _items.Clear();
        _hiddenItemsDictionary.Clear();
        rewardedItems.Clear();
        _tasksCompleted = 0;

        _typesForTasks.Clear();

        ScanMapForItems(_itemsContainer);
        CreateDictionary();

        SetupTasks();

        FilterTaskedItems();
        SetupButtonsOnItems();


        _hiddenView.SetupTasksTexts(_typesForTasks);

        _hiddenTimer.StartTimer();

    }

    /// <summary>
    /// For task types, enables the button and replaces its listeners; other types' buttons are
    /// disabled, and objects that are themselves inactive are skipped. Every configured type needs
    /// a dictionary entry, or the indexer throws KeyNotFoundException.
    /// </summary>
    private void SetupButtonsOnItems()
    {
        foreach (HiddenConfig.HiddenItemType hiddenItemType in _hiddenConfig.itemTypes)
        {
            string typeName = hiddenItemType.typeName;
            List<HiddenItem> hiddenItems = _hiddenItemsDictionary[typeName];

            foreach (HiddenItem hiddenItem in hiddenItems)
            {
                Button button;
                if (!hiddenItem.gameObject.activeSelf)
                    continue;

                button = hiddenItem.gameObject.GetComponent<Button>();
                var item = hiddenItem;
                if (_typesForTasks.IndexOf(hiddenItemType) == -1)
                {
                    button.enabled = false;
                }
                else
                {
                    button.enabled = true;
                    button.onClick.RemoveAllListeners();
                    button.onClick.AddListener(() => OnItemFound(item));
                }
            }

        }
    }

    /// <summary>
    /// Ignored while the view blocks clicks or the round is inactive, as during the leave dialog, a
    /// video or after the finish. The found item joins rewardedItems, which are rewarded at close,
    /// and leaves _allItemsForTasks, so the timeout sequence shows only the items still missing.
    /// </summary>
    private void OnItemFound(HiddenItem hiddenItem)
    {
        if (_hiddenView.CannotClickOnItem () || !gameIsActive)
            return;
        
        Progress.achievements.Explorer.IncreaseCounter(1f);
        Audio.PlayAction(Audio.Action.OnCollectionGameMan);

        _hiddenView.HideAllDescriptionsExcept ("none");
        
        hiddenItem.gameObject.GetComponent<Button>().enabled = false;
        var itemType = hiddenItem.type.typeName;
        
        _hiddenView.OnItemFound(hiddenItem.gameObject.transform, itemType);
        
        _tasksCompleted++;
        _hiddenView.SetTaskComplete(itemType);
        rewardedItems.Add(hiddenItem);

        _allItemsForTasks.Remove (hiddenItem);

        // Compared with a fixed 3, which equals _countOfTasks; the button is disabled on the first
        // click, so the same item is not counted twice.
        bool gameFinished = _tasksCompleted == 3;
        if (gameFinished)
            OnGameFinished();
    }

    /// <summary>
    /// Applies one found item's reward to saved progress: first a booster of the configured kind,
    /// then extras keyed by ordinal substrings of the type name, so a type named KeyGold adds one
    /// golden key. An unlisted booster kind throws.
    /// </summary>
    private void GetReward(HiddenItem hiddenItem)
    {
        if (hiddenItem.type.givesBooster)
        {
            switch (hiddenItem.type.boosterType)
            {
                case HiddenConfig.HiddenItemType.BoosterType.MAGNET:
                    Progress.game.boostMagnet += 1;
                    break;
                case HiddenConfig.HiddenItemType.BoosterType.TURBO:
                    Progress.game.boostTurbo += 1;
                    break;
                case HiddenConfig.HiddenItemType.BoosterType.TRIPLE_ROCKETS:
                    Progress.game.boostTripleRockets += 1;
                    break;
                case HiddenConfig.HiddenItemType.BoosterType.Revive:
                    Progress.game.boostRevive += 1;
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        if (hiddenItem.type.givesMoney)
        {
        }

        if (hiddenItem.type.typeName.IndexOf("Sock") != -1)
        {
            Progress.achievements.MasterOfTheSocks.IncreaseCounter (1f);
        }

        if (hiddenItem.type.typeName.IndexOf("HatAmigo", StringComparison.Ordinal) != -1)
        {
            Progress.Player.boughtSuits["Amigo"] = true;
        }

        if (hiddenItem.type.typeName.IndexOf("KeySilver", StringComparison.Ordinal) != -1)
        {
            Progress.game.silverKeys++;
        }

        if (hiddenItem.type.typeName.IndexOf("KeyGold", StringComparison.Ordinal) != -1)
        {
            Progress.game.goldenKeys++;
        }
    }

    /// <summary>
    /// For each configured type, activates the parent of one randomly chosen instance if the type
    /// is a task and deactivates the parents of all other instances; chosen instances are recorded
    /// as still missing. With three instances of a task type and randomIndex 1, only the second
    /// instance's parent is shown.
    /// </summary>
    private void FilterTaskedItems()
    {
        foreach (HiddenConfig.HiddenItemType hiddenItemType in _hiddenConfig.itemTypes)
        {
            string typeName = hiddenItemType.typeName;
            List<HiddenItem> hiddenItems = _hiddenItemsDictionary[typeName];
            bool taskedItem = _typesForTasks.Contains(hiddenItemType);

            int randomIndex = UnityEngine.Random.Range(0, hiddenItems.Count);

            for (int i = 0; i < hiddenItems.Count; i++)
            {
                hiddenItems[i].gameObject.transform.parent.gameObject.SetActive(taskedItem && i == randomIndex);

                if (taskedItem && i == randomIndex)
                {
                    _allItemsForTasks.Add(hiddenItems [i]);
                }
            }

        }

        // Once the Amigo suit is owned, every scanned object whose name contains Hat is hidden
        // together with its parent.
        if (Progress.Player.boughtSuits["Amigo"] == false)
            return;

        foreach (Transform hat in _items.Where(item => item.name.IndexOf("Hat") != -1))
        {
            hat.gameObject.SetActive(false);
            hat.parent.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Takes the text after the first "Item_" up to the next underscore, so "Item_Sock_2" gives
    /// "Sock". Text before "Item_" changes the result: "Bag_Item_Sock" gives "Bag", and a name
    /// without "Item_" keeps everything before its first underscore.
    /// </summary>
    private void CreateDictionary()
    {
        foreach (Transform item in _items)
        {
            string fullName = item.name;
            string itemType = fullName.Split(new string[] {"Item_"}, StringSplitOptions.RemoveEmptyEntries)[0];
            string justType = itemType.Split("_".ToCharArray())[0];

            if (!_hiddenItemsDictionary.ContainsKey(justType))
            {
                _hiddenItemsDictionary.Add(justType, new List<HiddenItem>());
            }
            
            HiddenItem hiddenItem = new HiddenItem()
            {
                name = fullName,
                gameObject = item.gameObject
            };
            
            SetTypeToItem(ref hiddenItem, justType);
            _hiddenItemsDictionary[justType].Add(hiddenItem);
        }

    }

    /// <summary>
    /// Checks every configured type and keeps the last one whose name equals itemName; with no
    /// match, type stays null.
    /// </summary>
    public void SetTypeToItem(ref HiddenItem item, string itemName)
    {
        foreach (HiddenConfig.HiddenItemType itemType in _hiddenConfig.itemTypes)
        {
            if (itemType.typeName == itemName)
            {
                item.type = itemType;
            }
        }
    }

    /// <summary>
    /// Picks _countOfTasks distinct types by weighted random choice without replacement.
    /// </summary>
    private void SetupTasks()
    {
        List<HiddenConfig.HiddenItemType> items = new List<HiddenConfig.HiddenItemType>();
        items.AddRange(_hiddenConfig.itemTypes);

        // The zero writes change the shared config objects, not copies, so those chances
        // persist into later rounds.
        if (Progress.Player.boughtSuits["Amigo"] == true)
            items.Find(type => type.typeName == "HatAmigo").chanceOfBecomingTask = 0f;

        if(Progress.gameEnergy.isInfinite)
            items.Find(type => type.typeName == "Fuel").chanceOfBecomingTask = 0f;

        // The halving below changes only this local table, not the config objects.
        Dictionary<HiddenConfig.HiddenItemType, float> weights = new Dictionary<HiddenConfig.HiddenItemType, float>();
        foreach (HiddenConfig.HiddenItemType type in items)
            weights[type] = type.chanceOfBecomingTask;
        
        if (Progress.Player.boughtSuits["BoyScout"] == true || Progress.Player.boughtSuits["Tank"] == true)
            weights[items.Find (type => type.typeName == "KeySilver")] *= 0.5f;
        
        if (Progress.Player.boughtSuits["UltraForce"] == true || Progress.Player.boughtSuits["Rasta"] == true)
            weights[items.Find (type => type.typeName == "KeyGold")] *= 0.5f;

        _tasksCompleted = 0;
        for (int i = 0; i < _countOfTasks; i++)
        {
            // Builds cumulative ranges from weights scaled by 100. Weights 0.5, 0.2 and 0.3 give
            // 50, 70 and 100, and a draw of 62 falls in [50, 70), so the second type is picked.
            // Removing the chosen type makes the next pass rebuild the ranges without it, so no
            // type repeats.
            float[] chances = new float[items.Count];
            for (int j = 0; j < items.Count; j++)
            {
                chances[j] = weights[items[j]] * 100 + (j > 0 ? chances[j - 1] : 0);
            }

            var chanceForThisTask = UnityEngine.Random.Range(0, chances[chances.Length - 1]);

            for (int j = 0; j < items.Count; j++)
            {
                var minChance = j != 0 ? chances[j - 1] : 0;
                var maxChance = chances[j];

                if (chanceForThisTask >= minChance && chanceForThisTask < maxChance)
                {
                    _typesForTasks.Add(items[j]);
                    items.Remove(items[j]);
                    break;
                }
            }
        }

        // True when any chosen task type's name contains Sock.
        if (_typesForTasks.Find (item => item.typeName.IndexOf ("Sock") != -1) != null)
            _sockInGame = true;
    }

    /// <summary>
    /// Recursive depth-first scan that adds every descendant whose name contains "Item" (ordinal
    /// match), including descendants of objects that already matched.
    /// </summary>
    private void ScanMapForItems(Transform itemsContainer)
    {

        for (int i = 0; i < itemsContainer.childCount; i++)
        {
            Transform child = itemsContainer.GetChild(i);
            if(child.name.IndexOf("Item", StringComparison.Ordinal) != -1)
                _items.Add(child);
            ScanMapForItems(child);
        }

    }


    public void OnRefreshClick()
    {
        RefreshGame();
    }

    /// <summary>
    /// Reactivates and re-enables every scanned object, so that the new round's scan and filtering
    /// start from all items, then rebuilds the round through SetupGame.
    /// </summary>
    private void RefreshGame()
    {

        foreach (Transform itemTransform in _items)
        {
            itemTransform.gameObject.SetActive(true);
            var button = itemTransform.gameObject.GetComponent<Button>();
            button.enabled = true;
        }

        _hiddenView.HideFinalPanel();


        SetupGame();
    }

    /// <summary>
    /// Pauses the round while a rewarded video plays and sets gameIsVideo, which makes the timer's
    /// Update skip. Success adds time through OnTimeBought. Failure, or the other callback, calls
    /// OnNoTime, which clears only gameIsVideo and runs exitCallback, so the round stays inactive.
    /// </summary>
    public void BuyTime(bool needAnim = false, Action exitCallback = null)
    {
        _hiddenTimer.StopTimer();
        gameIsActive = false;

        gameIsVideo = true;
        AdvertWrapper.instance.ShowSpilVideo(true, "Hidden", sucess =>
        {
            if (sucess)
            {    
                AnalyticsManager.Log_Event("video", "ads_watched", "hidden");
                OnTimeBought(needAnim);
                noNeedForSecondAnim = false;
                gameIsVideo = false;
            }
            else
            {
                OnNoTime(exitCallback);
            }        
        }, () => { OnNoTime(exitCallback); });
        // Tells the timeout close sequence to skip its own PlayRewardAnimation, since that
        // animation is played here.
        noNeedForSecondAnim = true;
        _hiddenView.PlayRewardAnimation(false);
    }

    void OnNoTime(Action exitCallback = null)
    {
        gameIsVideo = false;
        if(exitCallback != null)
        {
            exitCallback();
        }
    }

    private bool noNeedForSecondAnim = false;

    /// <summary>
    /// Marks the single extension as used, so the next expiry closes the game instead of offering
    /// another. Time is added before the restart, and the restart does not reset, so the elapsed
    /// count is kept.
    /// </summary>
    public void OnTimeBought(bool needAnim = false)
    {
        gameIsActive = true;

        _gameIsFinished = false;
       
        _boughtTimeAlready = true;
        _hiddenTimer.AddTime(_hiddenConfig.buyTimeCount);
        _hiddenTimer.StartTimer(false);

        if (needAnim)
        {
            _hiddenView.PlayPanelsAnim(true, true, true, true);
            _hiddenView.PlayRewardAnimation(false);
        }
    }

    /// <summary>
    /// Clicking a decoy while the round is active costs minusTimeCount seconds and flashes the
    /// timer.
    /// </summary>
    public void OnBtnFakeClick()
    {		
        if (gameIsActive == false)
            return;

        Audio.PlayAction(Audio.Action.OnLoseGameMan);
        _hiddenTimer.MinusTime(_hiddenConfig.minusTimeCount);
        _hiddenView.ShowMinusTimeAnim();
        _hiddenView.HideAllDescriptionsExcept("none");
    }

    /// <summary>
    /// Looks up the config by exact type name; for an unknown name Find returns null and the field
    /// access throws, and the same holds for HowMuchFuelItemGives.
    /// </summary>
    public float HowMuchGoldItemGives(string type)
    {
        var item = _hiddenConfig.itemTypes.Find(itemType => itemType.typeName == type);
        float gold = item.currency;
        return gold;
    }

    public float HowMuchFuelItemGives(string type)
    {
        var item = _hiddenConfig.itemTypes.Find (itemType => itemType.typeName == type);
        float fuel = item.fuel;
        return fuel;
    }

    /// <summary>
    /// The first call opens the leave window, and a call while it is open confirms leaving; both do
    /// nothing once the round has finished.
    /// </summary>
    public void TryToQuit()
    {
        if (_gameIsFinished)
            return;
        
        if (!_hiddenView.LeaveGameWindowIsOpened ())
        {
            OnLeaveGameClick();
        }
        else
        {
            OnLeaveGameConfirmed();
        }
    }
}
