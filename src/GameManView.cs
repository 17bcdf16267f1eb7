/*
 * Drives the mini-game's board screen. On enable it resets every slot, starts looping music and
 * wires the buy, refresh and close buttons. A coroutine then shows the pre-game window, maps the
 * flat slot list into a size-by-size grid, and has GameManLogic initialise itself and its
 * patterns. Public methods let other code lock or unlock slot buttons, fill the top panel from the
 * active patterns, light progress markers as slots open, count up the coin label, and open the
 * finish or close-confirm windows. CloseGame tears the screen down and signals the interface that
 * the mini-game is over.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;

public class GameManView : MonoBehaviour
{
    /// <summary>
    /// Static grid side length. slotsMatrix is allocated with it at field initialisation, so
    /// changing it later does not resize an existing matrix.
    /// </summary>
    public static int size = 5;
    [SerializeField] private Button               _refreshButton;
    [SerializeField] private Button               _closeButton;
    [SerializeField] private Text                 _attemptsCountText;
    [SerializeField] private Text                 _countOfTurbo;
    [SerializeField] private Text                 _countOfMagnet;
    [SerializeField] private Text                 _countOfTripleRockets;
    [SerializeField] private Text                 _countOfRevives;
    [SerializeField] private Text                 _countOfCoins;
    [SerializeField] public  Animation            _animWinCoin;
    [SerializeField] private GameManLogic         _gameManLogic;
    [SerializeField] private GameManFinishWindow  _gameManFinishWindow;
    [SerializeField] private GameManPreGameWindow _gameManPreGameWindow;
    [SerializeField] private GameManCloseConfirmWindow _gameManCloseConfirmWindow;
    [SerializeField] private TopPanelIco[]            _topPanelIcons;

    
    
    /// <summary>
    /// One top-panel icon plus three progress-marker sets: for patterns of up to 4, exactly 5, and
    /// exactly 6 slots. Within each set the objects and images arrays are indexed together, so they
    /// must be equally long.
    /// </summary>
    [Serializable]
    public class TopPanelIco
    {
       /// <summary>
       /// Set at runtime by SetupTopPanel; OnSlotCollected uses it to find the icon for an item.
       /// </summary>
       [HideInInspector] public GameManSlot.Item itemType;
        public Transform ico;
        public GameObject[] progressObjects4;
        public GameObject[] progressImages4;
        
        public GameObject[] progressObjects5;
        public GameObject[] progressImages5;
        
        public GameObject[] progressObjects6;
        public GameObject[] progressImages6;
    }

    [SerializeField] private Button                   buyCoins;
    [SerializeField] private Text                     coins;


    public List<GameManSlot>                      slots;
    /// <summary>
    /// Indexed as [row, column] and filled by StartSetup.
    /// </summary>
    public GameManSlot[,] slotsMatrix = new GameManSlot[size, size];
    private List<GameManPattern>                  _patterns;
    public  bool                                        thisTryTutorial;

    /// <summary>
    /// Runs each time the screen opens. Slots are reset here, before StartSetup rebuilds the
    /// patterns.
    /// </summary>
    void OnEnable()
    {
        thisTryTutorial = false;
        InterfaceControllersView.MinigameIsOpened = true;
        RefreshSlots();
        AudioAction a = Audio.GetAction(Audio.Action.OnMusicGameMan);
        // Looping is set on the first clip before the action plays, so the music repeats for the
        // whole session.
        a.clips[0].loop = true;
        a.InvokeAction();
        buyCoins.onClick.AddListener(OnClickBuyCoins);
        if (_refreshButton)
        {
            _refreshButton.onClick.AddListener(_gameManLogic.RefreshGame);
        }

        if (_closeButton)
        {
            _closeButton.onClick.AddListener(_gameManLogic.OnCloseGameClick);
        }

        coins.text = Progress.game.currency.ToString();

        // Fires with 10 before SetCountOfAttempts is attached, since that happens inside the
        // StartSetup coroutine.
        _gameManLogic.OnCountOfAttemptsChanged.Invoke(10); 
        StartCoroutine(StartSetup());
    }

    void RefreshSlots()
    {
        for (int i = 0; i < slots.Count; i++)
        {
            slots[i].Refresh();
            slots[i]._slotButton.interactable = true;
        }
    }

    public void DisableButtons()
    {
        for (int i = 0; i < slots.Count; i++)
        {
            slots[i]._slotButton.interactable = false;
        }
    }
    
    public void EnableButtons()
    {
        for (int i = 0; i < slots.Count; i++)
        {
            slots[i]._slotButton.interactable = true;
        }
    }
    
    IEnumerator Start()
    {
        yield return null;
    }

    void OnDisable()
    {
        // RemoveAllListeners drops every listener on these buttons, including any added outside
        // OnEnable.
        buyCoins.onClick.RemoveAllListeners();
        if (_refreshButton)
        {
            _refreshButton.onClick.RemoveAllListeners();
        }

        if (_closeButton)
        {
            _closeButton.onClick.RemoveAllListeners();
        }
    }

    IEnumerator StartSetup()
    {
        _gameManLogic.OnCountOfAttemptsChanged += SetCountOfAttempts;
        // A zero wait defers the rest of the setup to a later frame.
        yield return new WaitForSeconds(0.0f);
        SetupPreGameWindow();
        for (int i = 0; i < slots.Count; i++)
        {
            // Row-major mapping: index 7 gives row 1, column 2. The list must hold no more than
            // size*size slots, or the matrix index goes out of range.
            int row = i / size;
            int col = i - row * size;
            slotsMatrix[row, col] = slots[i];
        }
        
        // Init runs before InitPatterns, after the matrix is filled; then the boost and coin
        // labels are refreshed.
        _gameManLogic.Init();
        _gameManLogic.InitPatterns();
        UpdateValues();
    }

    void SetCountOfAttempts(int count)
    {
        _attemptsCountText.text = count.ToString();
    }

    void OnClickBuyCoins()
    {
        InterfaceControllersView.OnNotEnoughtCurrencyAct.Invoke();
    }

    /// <summary>
    /// Each label is optional and skipped when it is unassigned.
    /// </summary>
    public void UpdateValues()
    {
        if (_countOfCoins)
        {
            _countOfCoins.text = Progress.game.currency.ToString();
        }

        if (_countOfTurbo)
        {
            _countOfTurbo.text = Progress.game.boostTurbo.ToString();
        }

        if (_countOfMagnet)
        {
            _countOfMagnet.text = Progress.game.boostMagnet.ToString();
        }

        if (_countOfTripleRockets)
        {
            _countOfTripleRockets.text = Progress.game.boostTripleRockets.ToString();
        }
        
        if (_countOfRevives)
        {
            _countOfRevives.text = Progress.game.boostRevive.ToString();
        }
    }

    public GameManLogic GetLogic()
    {
        return _gameManLogic;
    }
    
    void Update()
    {
    }

    /// <summary>
    /// Waits about 0.7 seconds of summed frame time, so the delay follows Time.timeScale. The
    /// window is activated before Open is called on it.
    /// </summary>
    IEnumerator OpenFinish(GameManLogic.GamePhase currentGamePhase, List<GameManSlot.Item> rewards = null)
    {
        float deltaTime = 0.7f;
        float currTime = 0;
        while (currTime < deltaTime)
        {
            currTime += Time.deltaTime;
            yield return null;
        }
        _gameManFinishWindow.gameObject.SetActive(true);
        _gameManFinishWindow.Open(currentGamePhase, rewards);
    }

    public void SetupFinishWindow(GameManLogic.GamePhase currentGamePhase, List<GameManSlot.Item> rewards = null)
    {
        StartCoroutine(OpenFinish(currentGamePhase, rewards));
    }

    public void CloseFinishWindow()
    {
        if ((_gameManFinishWindow != null) && (_gameManFinishWindow.gameObject != null))
        {
            _gameManFinishWindow.gameObject.SetActive(false);
        }
    }

    public void LeaveGame()
    {
        _gameManLogic.SetTime();
    }

    public void SetupPreGameWindow()
    {
        _gameManPreGameWindow.gameObject.SetActive(true);
        _gameManPreGameWindow.Open();
    }

    public void ClosePreGameWindow()
    {
        _gameManPreGameWindow.gameObject.SetActive(false);
    }

    /// <summary>
    /// Counts the coin label up from oldCurrency to the saved total in roughly 20 steps, one per
    /// frame. For 100 to 350 the step is 250/20 = 12; the loop stops at 352 and the final line
    /// writes exactly 350. If the total dropped or did not change, the loop is skipped.
    /// </summary>
    IEnumerator UpdateCoinsText(int oldCurrency)
    {
        int finishCurrency = Progress.game.currency;

        int step = (finishCurrency - oldCurrency) / 20;
        // Keeps small gains from producing a zero step, which would never end the loop.
        if (step < 1)
            step = 1;
        
        while (oldCurrency < finishCurrency)
        {
            oldCurrency += step;
            _countOfCoins.text = oldCurrency.ToString();
            yield return new WaitForSeconds(0.0f );
        }

        _countOfCoins.text = finishCurrency.ToString();
    }

    public void OnCoinsCollected(int oldCurrency)
    {
        StartCoroutine(UpdateCoinsText(oldCurrency));
    }
    /// <summary>
    /// In a tutorial try the board is reset first. A ScaleGameMan must exist in the scene.
    /// AttemptsPannel and GameManRoot are looked up by name and skipped if absent.
    /// </summary>
    public void CloseGame()
    {
        if(thisTryTutorial)
            _gameManLogic.RefreshGame();
        InterfaceControllersView.OnCurrencyChangedAct.Invoke();
        _gameManPreGameWindow.OpenKostil();
        if (GameObject.Find("AttemptsPannel") != null)
        {
            GameObject.Find("AttemptsPannel").SetActive(false);
        }
        
        FindObjectOfType<ScaleGameMan>().Close();
        var root = GameObject.Find("GameManRoot");
        if (root)
        {
            root.SetActive(false);
        }
        
        // The finished event and garage music come last, and then the minigame flag is cleared.
        InterfaceControllersView.OnMiniGameFinishedAct.Invoke();
        Audio.PlayAction(Audio.Action.OnGarageMusic);
        InterfaceControllersView.MinigameIsOpened = false;
    }

    public void OpenConfirmWindow()
    {
        if (_gameManCloseConfirmWindow)
        {
            _gameManCloseConfirmWindow.gameObject.SetActive(true);
        }
    }

    public void CloseConfirmWindow()
    {
        if (_gameManCloseConfirmWindow)
        {
            _gameManCloseConfirmWindow.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Pairs _topPanelIcons[i] with activePatterns[i], so the list needs at least as many patterns
    /// as there are icons.
    /// </summary>
    public void SetupTopPanel(List<GameManPattern> activePatterns)
    {
        for (int i = 0; i < _topPanelIcons.Length; i++)
        {
            TopPanelIco topPanelIco = _topPanelIcons[i];
            int slotsQuantity = activePatterns[i].slots.Count;
            
            // Only the icon child named after the pattern's item stays visible.
            for (int j = 0; j < topPanelIco.ico.childCount; j++)
            {
                Transform child = topPanelIco.ico.GetChild(j);
                bool isPanel = child.name == activePatterns[i].currentItem.ToString();
                child.gameObject.SetActive(isPanel);
            }

            // Every marker in all three sets is hidden first, so leftovers from a previous round
            // do not show.
            for (int j = 0; j < topPanelIco.progressObjects4.Length; j++)
            {
                topPanelIco.progressObjects4[j].SetActive(false);
                topPanelIco.progressImages4[j].SetActive(false);
            }
            
            for (int j = 0; j < topPanelIco.progressObjects5.Length; j++)
            {
                topPanelIco.progressObjects5[j].SetActive(false);
                topPanelIco.progressImages5[j].SetActive(false);
            }
            
            for (int j = 0; j < topPanelIco.progressObjects6.Length; j++)
            {
                topPanelIco.progressObjects6[j].SetActive(false);
                topPanelIco.progressImages6[j].SetActive(false);
            }

            // Shows the first slotsQuantity outlines from the set that matches the pattern size.
            // For example, a 3-slot pattern shows 3 markers of the 4-set. A pattern of more than 6
            // slots shows none.
            if (slotsQuantity <= 4)
            {
                for (int j = 0; j < topPanelIco.progressObjects4.Length; j++)
                {
                    topPanelIco.progressObjects4[j].SetActive(j < slotsQuantity);
                    topPanelIco.progressImages4[j].SetActive(false);
                }
            }
            else if (slotsQuantity == 5)
            {
                for (int j = 0; j < topPanelIco.progressObjects5.Length; j++)
                {
                    topPanelIco.progressObjects5[j].SetActive(j < slotsQuantity);
                    topPanelIco.progressImages5[j].SetActive(false);
                }
            }
            else if (slotsQuantity == 6)
            {
                for (int j = 0; j < topPanelIco.progressObjects6.Length; j++)
                {
                    topPanelIco.progressObjects6[j].SetActive(j < slotsQuantity);
                    topPanelIco.progressImages6[j].SetActive(false);
                }
            }

            // Recorded so OnSlotCollected can find this icon by item.
            topPanelIco.itemType = activePatterns[i].currentItem;
        }
    }

    /// <summary>
    /// For every icon whose item matches, lights one filled marker per opened slot of its pattern.
    /// Markers are only switched on, never off, so earlier ones stay lit. With 5 slots and 3
    /// opened, progressImages5[0] to [2] become active.
    /// </summary>
    public void OnSlotCollected(GameManSlot.Item itemType, List<GameManPattern> activePatterns)
    {
        for (int i = 0; i < _topPanelIcons.Length; i++)
        {
            TopPanelIco topPanelIco = _topPanelIcons[i];
            if (topPanelIco.itemType == itemType)
            {
                int slotsQuantity = activePatterns[i].slots.Count;

                int found = 0;
                for (int j = 0; j < activePatterns[i].slots.Count; j++)
                {
                    if (activePatterns[i].slots[j].isOpened)
                    {
                        found++;
                    }
                }

                if (slotsQuantity <= 4)
                {
                    for (int j = 0; j < found; j++)
                    {
                        topPanelIco.progressImages4[j].SetActive(true);
                    }
                }
                else if (slotsQuantity == 5)
                {
                    for (int j = 0; j < found; j++)
                    {
                        topPanelIco.progressImages5[j].SetActive(true);
                    }
                }else if (slotsQuantity == 6)
                {
                    for (int j = 0; j < found; j++)
                    {
                        topPanelIco.progressImages6[j].SetActive(true);
                    }
                }
            }
        }
    }

    public bool CloseGameWindowActive()
    {
        // activeSelf reports the window's own flag, regardless of whether its parents are active.
        return _gameManCloseConfirmWindow.gameObject.activeSelf;
    }

    public void ConfirmClose()
    {
        _gameManCloseConfirmWindow.ConfirmClose();
    }
    
    public void DeclineClose()
    {
        _gameManCloseConfirmWindow.DeclineClose();
    }

    public void ShowAttemptsPanel()
    {
        _gameManPreGameWindow.ShowAttemptsPanel();
    }
}
