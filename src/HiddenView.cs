/*
 * Shows the hidden-objects round and relays its events between the player and HiddenLogic.
 * OnEnable resets the panels and windows, then hands this view to the logic, which calls back to
 * set up the tasks, tick the timer, report finds and end the round. Each find is noted in
 * _foundTypes, and SendGoldToCollector turns that list into gold and fuel flights at the end.
 * CloseGame hides the scene root, refreshes the shared currency and fuel displays, and clears
 * MinigameIsOpened.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Screen of the hidden-objects game: task panel, timer, flying found items, the time-up and leave
/// windows, and the gold and fuel of the found items flying to the collector at the end.
/// </summary>
public class HiddenView : MonoBehaviour
{
    [SerializeField] private HiddenLogic _hiddenLogic;
    [SerializeField] private Transform _itemsContainer;
    [SerializeField] private HiddenTaskContainer[] _taskContainers;
    [SerializeField] private Text _timerText;
    [SerializeField] private HiddenFinishWindow _finishWindow;
    [SerializeField] private GameObject _leaveGameWindow;
    [SerializeField] private GameObject _sceneClearedMessage;
    [SerializeField] private GameObject _finalPanel;
    [SerializeField] private Button _finalPanelButton;
    [SerializeField] private GameObject _tasksPanel;
    [SerializeField] private GameObject _timerPanel;
    [SerializeField] private GameObject _resourcesPanel;
    [SerializeField] private GameObject _buttonsPanel;
    [SerializeField] private Animation _minusTimeAnim;
    [SerializeField] private Animation _rewardAnim;
    [SerializeField] private HiddenCollectedItemController _collectedItemTemplate;
    [SerializeField] private HiddenNotFound[] _notFoundItems;
    [SerializeField] private HiddenParticlesEmitter _particles;
    [SerializeField] private CoinsAnimation _coinsAnimation;

    /// <summary>
    /// Types of the items found this round, whose gold and fuel are sent at the end.
    /// </summary>
    private List<string> _foundTypes = new List<string>();

    void OnEnable()
    {
        InterfaceControllersView.MinigameIsOpened = true;
        // The back button goes to the logic only while this screen is enabled; OnDisable removes
        // the handler, so re-enabling never stacks a second one.
        QuitGame.OnQuitAction += _hiddenLogic.TryToQuit;
        _finalPanelButton.onClick.AddListener(CloseGame);
        HideFinalPanel();
        _leaveGameWindow.SetActive(false);
        PlayPanelsAnim(true, true, true, true);
        // Init comes last, so the logic's first callbacks find the panels and windows already in
        // their start state.
        _hiddenLogic.Init(this, _itemsContainer);
    }

    void OnDisable()
    {
        QuitGame.OnQuitAction -= _hiddenLogic.TryToQuit;
        _finalPanelButton.onClick.RemoveListener(CloseGame);
    }

    private HiddenTaskContainer GetContainer(string type)
    {
        // Returns null when no task shows this type, and every caller uses the result at once, so
        // the type must be one of the current tasks.
        return Array.Find(_taskContainers, container => container.currentItem.name == type);
    }

    public void SetupTasksTexts(List<HiddenConfig.HiddenItemType> types)
    {
        // A new round starts its gold and fuel sums from an empty list.
        _foundTypes.Clear();
        // types needs at least as many entries as there are containers; extra types are left
        // unused.
        for (int i = 0; i < _taskContainers.Length; i++)
        {
            _taskContainers[i].SetType(types[i].typeName);
        }
    }

    public void UpdateTimerText(int seconds, bool wrongClick)
    {
        if (seconds < 0)
            seconds = 0;
        // For example 125 seconds reads "02:05"; a negative time was clamped above to "00:00".
        _timerText.text = (seconds / 60).ToString("00") + ":" + (seconds % 60).ToString("00");
        // Red for a moment after a wrong tap took time away.
        _timerText.color = wrongClick ? Color.red : Color.white;
    }

    public bool CannotClickOnItem()
    {
        // Taps on items count for nothing while either window covers the scene.
        return _leaveGameWindow.activeSelf || _finishWindow.gameObject.activeSelf;
    }

    public bool LeaveGameWindowIsOpened()
    {
        return _leaveGameWindow.activeSelf;
    }

    public void ShowLeaveGameWindow(bool show)
    {
        _leaveGameWindow.SetActive(show);
    }

    /// <summary>
    /// The time-up window covers the game's panels; they come back when time is bought.
    /// </summary>
    public void ShowFinishWindow()
    {
        PlayPanelsAnim(false, false, false, false);
        _finishWindow.gameObject.SetActive(true);
    }

    public void PlayPanelsAnim(bool tasks, bool timer, bool resources, bool buttons)
    {
        _tasksPanel.SetActive(tasks);
        _timerPanel.SetActive(timer);
        _resourcesPanel.SetActive(resources);
        _buttonsPanel.SetActive(buttons);
    }

    public void ShowTasksAndResources()
    {
        _tasksPanel.SetActive(true);
        _resourcesPanel.SetActive(true);
    }

    public void ShowResources()
    {
        _resourcesPanel.SetActive(true);
    }

    public void PlayRewardAnimation(bool show)
    {
        _rewardAnim.Play(show ? "reward_in" : "reward_out");
    }

    public void ShowMinusTimeAnim()
    {
        _minusTimeAnim.gameObject.SetActive(true);
        _minusTimeAnim.Play();
    }

    public void HideAllDescriptionsExcept(string type)
    {
        foreach (HiddenTaskContainer container in _taskContainers)
        {
            if (container.currentItem.name != type)
                container.descriptionPanel.SetActive(false);
        }
    }

    /// <summary>
    /// The found item leaves its place and a copy of it flies to its task; the logic waits for
    /// every copy to land before closing.
    /// </summary>
    public void OnItemFound(Transform item, string type)
    {
        _foundTypes.Add(type);
        // The item's parent is hidden, so the whole holder of the item leaves the scene.
        item.parent.gameObject.SetActive(false);

        HiddenCollectedItemController flyingItem = Instantiate(_collectedItemTemplate, _collectedItemTemplate.transform.parent);
        // The shared counter goes up once for each flying copy made here.
        HiddenCollectedItemController.objectsAreComing++;
        flyingItem.SetType(type);
        flyingItem.gameObject.SetActive(true);
        // The copy starts at the found item and heads for the task container that shows its type.
        flyingItem.Init(item.position, GetContainer(type).transform.position, type);
    }

    public void SetTaskComplete(string type)
    {
        GetContainer(type).SetCompleted();
    }

    public void OnItemFlyCompleted(string type)
    {
        if (_particles)
            _particles.ShowParticles(GetContainer(type).transform.position);
    }

    public IEnumerator ShowNotFoundItems(List<HiddenLogic.HiddenItem> items)
    {
        for (int i = 0; i < items.Count; i++)
        {
            // Needs at least items.Count not-found markers; each marker takes the place of a
            // missed item, half a second after the previous one.
            HiddenNotFound notFound = _notFoundItems[i];
            notFound.transform.position = items[i].gameObject.transform.position;
            notFound.SetType(items[i].type.typeName);
            notFound.gameObject.SetActive(true);
            notFound.StartAnimation();
            yield return new WaitForSeconds(0.5f);
        }
    }

    public void ShowSceneClearedMessage()
    {
        _sceneClearedMessage.SetActive(true);
    }

    public void HideFinalPanel()
    {
        _sceneClearedMessage.SetActive(false);
        _finalPanel.SetActive(false);
    }

    /// <summary>
    /// The gold, then the fuel, of the found items fly to the collector, which adds them to the
    /// player's balance as they land. A won round then shows the final panel, whose button closes
    /// the game.
    /// </summary>
    public IEnumerator SendGoldToCollector(Action callback, bool win)
    {
        int gold = 0;
        int fuel = 0;
        foreach (string type in _foundTypes)
        {
            // Each item's values are cut to whole numbers before they are added up. For example,
            // two gold items worth 10.0 each and one fuel item worth 2.0 give gold 20 and fuel 2,
            // and so two flights.
            gold += (int) _hiddenLogic.HowMuchGoldItemGives(type);
            fuel += (int) _hiddenLogic.HowMuchFuelItemGives(type);
        }
        // Emptying the list here means a second call sends nothing more.
        _foundTypes.Clear();

        if (gold > 0)
            yield return StartCoroutine(FlyToCollector(gold, true));
        // Fuel flies only after the gold flight has landed; an empty amount skips its flight.
        if (fuel > 0)
            yield return StartCoroutine(FlyToCollector(fuel, false));

        if (win)
            _finalPanel.SetActive(true);
        // The callback runs after both flights, and after the final panel when the round was won.
        callback();
    }

    IEnumerator FlyToCollector(int count, bool isCoin)
    {
        bool landed = false;
        // The animation's finish callback sets the local flag; the loop below checks it once a
        // frame.
        _coinsAnimation.OnAnimationFinished = () => landed = true;
        _coinsAnimation.Setup(count, true, isCoin);
        while (!landed)
            yield return null;
        // Clearing the callback keeps later animations from reaching this finished coroutine.
        _coinsAnimation.OnAnimationFinished = null;
    }

    public void CloseGame()
    {
        foreach (HiddenNotFound notFound in _notFoundItems)
            notFound.gameObject.SetActive(false);
        HideFinalPanel();
        // The collector has already added the rewards, so the shared displays are refreshed here.
        InterfaceControllersView.OnCurrencyChangedAct();
        InterfaceControllersView.OnFuelChangedAct();

        var root = GameObject.Find("HiddenRoot");
        // GameObject.Find looks the root up by name among active objects; when nothing is found,
        // hiding it is skipped.
        if (root)
        {
            root.SetActive(false);
        }

        InterfaceControllersView.OnMiniGameFinishedAct();
        Audio.PlayAction(Audio.Action.OnGarageMusic);
        // The flag that OnEnable set is cleared last, after the finished event and the garage
        // music.
        InterfaceControllersView.MinigameIsOpened = false;
    }
}
