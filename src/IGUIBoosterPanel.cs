/*
 * Runs the in-race booster and revive panel. It shows magnet, turbo and triple-rockets buy buttons
 * priced by Progress.game.activeLevel, and each can be taken once, from a stocked booster or paid
 * in currency. A revive button is paid from a stocked revive or a video advert. Init must run
 * first to store the purchase callbacks and attach the buy listeners; ShowBoosters and ShowRevive
 * then switch the views. Each purchase runs its callback, updates Progress counters and
 * achievements and fades its button, and CheckForAllBoostersBought closes the panel once all three
 * flags are set.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class IGUIBoosterPanel : MonoBehaviour
{
    /// <summary>
    /// Resource strip; ShowBoosters snaps its "show_resources" clip to the end frame instead of
    /// playing it.
    /// </summary>
    [SerializeField] private Animation _cashPanelAnimation;
    [SerializeField]
    private Text _curencyText;

    [SerializeField]
    private Text _fuelText;

    /// <summary>
    /// Shown in place of _fuelText when Progress.gameEnergy.isInfinite is true.
    /// </summary>
    [SerializeField] private GameObject _infiniteFuel;

    [SerializeField]
    private Button _buttonCoins;

    [SerializeField]
    private Button _buttonFuel;

    [SerializeField]
    private GameObject _back;

    /// <summary>
    /// Started through Utilities.RunActor by ShowGoButton and deactivated by OffView.
    /// </summary>
    [SerializeField]
    private Animation goBtn;

    /// <summary>
    /// Optional; both branches of ShowBoosters skip it when unassigned.
    /// </summary>
    [SerializeField]
    private Animation _interfacesAnim;

    [SerializeField]
    private Button _buyReviveBtn;

    [SerializeField]
    private Button _buyReviveVideoBtn;

    /// <summary>
    /// Revive visuals: the first is active when no revive is stocked, the second when
    /// Progress.game.boostRevive is above zero.
    /// </summary>
    [SerializeField] private GameObject _buyReviveBtnEnabled;
    [SerializeField] private GameObject _buyReviveBtnEnabledMore1;

    [SerializeField]
    private Button _buttonBuyMagnet;

    [SerializeField]
    private Button _buttonBuyTurbo;

    [SerializeField]
    private Button _buttonBuyTripleRockets;

    [SerializeField]
    private Animation _tutorialMagnet, _tutorialTurbo, _tutorialTripleRockets, _tutorialRevive;

    [SerializeField]
    private GameObject _objectButtonBuyMagnet, _objectButtonBuyTurbo, _objectButtonBuyTripleRockets;

    [SerializeField]
    private GameObject _objectButtonFreeMagnet, _objectButtonFreeTurbo, _objectButtonFreeTripleRockets;

    [SerializeField]
    private Text _textMagnetPrice, _textTurboPrice, _textTripleRocketsPrice;

    [SerializeField]
    private Text _textMagnetCount, _textTurboCount, _textTripleRocketsCount;

    [SerializeField]
    private GameObject _magnetCoin, _turboCoin, _tripleRocketsCoin;

    [SerializeField] private Text _totalCoinsText;

    [SerializeField] private GameObject _totalCoinsGameObject;


    /// <summary>
    /// Must hold at least three containers (magnet, turbo, rockets in that order) or SetupItems
    /// throws an index error.
    /// </summary>
    [SerializeField]
    private Transform[] icons;

    /// <summary>
    /// Supplied through Init; each is null-checked before it is invoked, so any may be omitted.
    /// </summary>
    Action BuyMagnetAct, BuyTurboAct, BuyTripleRocketsAct, BuyReviveAct;

    /// <summary>
    /// Price per level, looked up with Progress.game.activeLevel as the key; any key other than
    /// "Level1" to "Level4" throws KeyNotFoundException. For example, "Level3" costs 1000 coins.
    /// </summary>
    private Dictionary<string,int> _magnetPrices = new Dictionary<string, int>()
    {
        {"Level1", 400},
        {"Level2", 600},
        {"Level3", 1000},
        {"Level4", 1300},
    };
    
    private Dictionary<string,int> _turboPrices = new Dictionary<string, int>()
    {
        {"Level1", 600},
        {"Level2", 800},
        {"Level3", 1200},
        {"Level4", 1500},
    };
    
    private Dictionary<string,int> _tripleRocketsPrices = new Dictionary<string, int>()
    {
        {"Level1", 1000},
        {"Level2", 1500},
        {"Level3", 2000},
        {"Level4", 3000},
    };
   
    private int _revivePrice;
    
    /// <summary>
    /// Revive price per level; ShowRevive(int, bool) copies the entry for the active level into
    /// revivePrice.
    /// </summary>
    private Dictionary<string,int> _revivesPrices = new Dictionary<string, int>()
    {
        {"Level1", 1000},
        {"Level2", 2000},
        {"Level3", 3000},
        {"Level4", 5000},
    };

    private int revivePrice;
    /// <summary>
    /// A Bought flag makes its purchase run at most once; in this class only isReviveBuyed is
    /// cleared again, by ResetRevive. _reviveIsActive gates the per-frame revive refresh in Update.
    /// </summary>
    private bool isMagnetBought, isMagnetShowed, isTurboBought, isTurboShowed, isTripleRocketsBought, isTripleRocketsShowed, isReviveBuyed, _reviveIsActive;

    private int moneyInRace;

     /// <summary>
     /// Cached model for the coins-and-fuel scene; null until first opened and set back to null by
     /// the model's close callback.
     /// </summary>
     GetCoinsAndFuelModel _getCoinsAndFuelModel;



    /// <summary>
    /// Calling Init again would attach the buy listeners a second time, so one click would run each
    /// purchase handler twice.
    /// </summary>
    public void Init(Action buyMagnet = null, Action buyTurbo = null, Action buyTripleRockets = null, Action buyRevive = null)
    {
        BuyMagnetAct = buyMagnet;
        BuyTurboAct = buyTurbo;
        BuyTripleRocketsAct = buyTripleRockets;
        BuyReviveAct = buyRevive;

        AttachEvents();

        _reviveIsActive = false;
    }

    /// <summary>
    /// With show false all four tutorial hints are hidden. Otherwise the three booster hints appear
    /// only while the boosters tutorial is unfinished; the revive hint is not touched here.
    /// </summary>
    void SetupBoosterTutorials(bool show = true)
    {
        if (!show)
        {
            _tutorialMagnet.gameObject.SetActive(false);
            _tutorialTripleRockets.gameObject.SetActive(false);
            _tutorialTurbo.gameObject.SetActive(false);
            _tutorialRevive.gameObject.SetActive(false);
            return;
        }
        
        
        if (Progress.tutorial.isBoosters == false)
        {
            // The activeSelf check keeps a second AnimTutorial loop from starting on a hint that
            // is already showing.
            if (!_tutorialMagnet.gameObject.activeSelf)
            {
                _tutorialMagnet.gameObject.SetActive(true);
                StartCoroutine(AnimTutorial(_tutorialMagnet));
            }

            if (!_tutorialTurbo.gameObject.activeSelf)
            {
                _tutorialTurbo.gameObject.SetActive(true);
                StartCoroutine(AnimTutorial(_tutorialTurbo));
            }

            if (!_tutorialTripleRockets.gameObject.activeSelf)
            {
                _tutorialTripleRockets.gameObject.SetActive(true);
                StartCoroutine(AnimTutorial(_tutorialTripleRockets));
            }
            
        }
        else
        {
            _tutorialMagnet.gameObject.SetActive(false);
            _tutorialTurbo.gameObject.SetActive(false);
            _tutorialTripleRockets.gameObject.SetActive(false);
        }

    }

    /// <summary>
    /// Replays "tuttorAnim_02" forever. Because the coroutine belongs to this panel and not to the
    /// hint, it ends itself by checking every frame whether the hint object has been deactivated.
    /// </summary>
    IEnumerator AnimTutorial(Animation animation)
    {
        string animName = "tuttorAnim_02";
        AnimationOrTween.Direction curDirection = AnimationOrTween.Direction.Forward;
        ActiveAnimation curAnimation;
        do
        {
            curAnimation = ActiveAnimation.Play(animation, animName, curDirection);
            if (!animation.gameObject.activeSelf) yield break;
            while (curAnimation.isPlaying)
            {
                if (!animation.gameObject.activeSelf) yield break;
                yield return 0;
            }
        }
        while (true);
    }

    void AttachEvents()
    {
        _buttonBuyMagnet.onClick.AddListener(BuyMagnet);
        _buttonBuyTurbo.onClick.AddListener(BuyTurbo);
        _buttonBuyTripleRockets.onClick.AddListener(BuyTripleRockets);
        _buyReviveBtn.onClick.AddListener(BuyRevive);
        _buyReviveVideoBtn.onClick.AddListener(BuyRevive);
    }

    /// <summary>
    /// Shows in each icon container only the children whose lowercase name contains the booster
    /// keyword.
    /// </summary>
    void SetupItems()
    {
        SetupItem(icons[0], "magnet");
        SetupItem(icons[1], "turbo");
        SetupItem(icons[2], "rockets");
    }

    void SetupItem(Transform container, string type)
    {
        for (int i = 0; i < container.childCount; i++)
        {
            var item = container.GetChild(i);
            // Ordinal IndexOf on the lowered name: a child named "Icon_Magnet" becomes
            // "icon_magnet", contains "magnet" and stays active, while every other child is
            // hidden.
            item.gameObject.SetActive(item.name.ToLower().IndexOf(type, StringComparison.Ordinal) != -1);
        }
    }

    public void Update()
    {
        // Pressing the 1 key starts the Go button animation directly.
        if (Input.GetKeyDown(KeyCode.Alpha1))
        {
            ShowGoButton();
        }

        // The revive refresh below runs only between ShowRevive(..., true) and ShowRevive(...,
        // false).
        if (_reviveIsActive == false)
        {
            return;   
        }

        if (_totalCoinsText != null)
        {
            // Displays banked currency plus the coins collected in the current race.
            _totalCoinsText.text = (Progress.game.currency + RaceLogic.instance.allCoins).ToString();
        }

        bool val = Progress.game.currency + RaceLogic.instance.allCoins >= revivePrice ||
                   Progress.game.boostRevive > 0;
        // Each frame switches the revive visuals to match the stocked revive count, so they stay
        // right if the count changes while the button is visible.
        if (Progress.game.boostRevive > 0)
        {
            _buyReviveBtnEnabled.SetActive(false);
            _buyReviveBtnEnabledMore1.SetActive(true);
        }
        else
        {
            _buyReviveBtnEnabled.SetActive(true);
            _buyReviveBtnEnabledMore1.SetActive(false);
        }
    }

    public void ShowGoButton()
    {
        Utilities.RunActor(goBtn);
    }

    void UpdateCurrency()
    {
        _infiniteFuel.SetActive(Progress.gameEnergy.isInfinite);
        _fuelText.gameObject.SetActive(!Progress.gameEnergy.isInfinite);
        
        _curencyText.text = Progress.game.currency.ToString();
        _fuelText.text = Progress.gameEnergy.energy.ToString();
    }

    /// <summary>
    /// The true branch prepares and reveals the booster buttons; the false branch starts hide
    /// animations and leaves final deactivation to OffView after two seconds. Each true call adds
    /// another pair of coin/fuel listeners; only a false call removes them.
    /// </summary>
    public void ShowBoosters(bool show = true)
    {
        if (show)
        {
            SetupBoosterTutorials();

            _cashPanelAnimation.gameObject.SetActive(true);
            // Playing the clip, setting its time to 1 and sampling before Stop poses the panel at
            // that frame at once, without an animation running.
            _cashPanelAnimation.Play("show_resources");
            _cashPanelAnimation["show_resources"].time = 1f;
            _cashPanelAnimation.Sample();
            _cashPanelAnimation.Stop();
            // Coins button opens the currency page; fuel button passes false so the fuel page
            // opens.
            _buttonCoins.onClick.AddListener(() => { ShowCoinsMenu(); });
            _buttonFuel.onClick.AddListener(() => { ShowCoinsMenu(false); });
        }
        else
        {
            SetupBoosterTutorials(false);
            _cashPanelAnimation.gameObject.SetActive(false);
            _buttonCoins.onClick.RemoveAllListeners();
            _buttonFuel.onClick.RemoveAllListeners();
        }
        
        UpdateCurrency();
                    
        SetupItems();

        
         
        if (show)
        {
            if (_interfacesAnim)
            {
                // Speed 0 at time 1 holds HideGameInterface frozen on that frame for as long as
                // the boosters are shown.
                _interfacesAnim["HideGameInterface"].time = 1.0f;
                _interfacesAnim["HideGameInterface"].speed = 0.0f;
                _interfacesAnim.Play("HideGameInterface");
            }
            
            _back.SetActive(show);
            _buttonBuyMagnet.gameObject.SetActive(show);
            isMagnetShowed = true;
            
            _textMagnetCount.text = Progress.game.boostMagnet.ToString();
            _textTurboCount.text = Progress.game.boostTurbo.ToString();
            _textTripleRocketsCount.text = Progress.game.boostTripleRockets.ToString();

            // With no stocked magnets the priced buy variant shows and the active level's price is
            // written; otherwise the free variant shows and no price is needed.
            if (Progress.game.boostMagnet <= 0)
            {
                _objectButtonBuyMagnet.SetActive(true);
                _objectButtonFreeMagnet.SetActive(false);
                // Passes isMagnetBought, so a magnet already bought this session replays the
                // parent animation instead of writing the price.
                RefreshText(_textMagnetPrice, _magnetPrices[Progress.game.activeLevel], isMagnetBought);
            }
            else
            {
                _objectButtonBuyMagnet.SetActive(false);
                _objectButtonFreeMagnet.SetActive(true);
            }

            _buttonBuyTurbo.gameObject.SetActive(show);
            isTurboShowed = true;
            
            if (Progress.game.boostTurbo <= 0)
            {
                _objectButtonBuyTurbo.SetActive(true);
                _objectButtonFreeTurbo.SetActive(false);
                RefreshText(_textTurboPrice, _turboPrices[Progress.game.activeLevel], isTurboBought);
            }
            else
            {
                _objectButtonBuyTurbo.SetActive(false);
                _objectButtonFreeTurbo.SetActive(true);
            }
            
            _buttonBuyTripleRockets.gameObject.SetActive(show);
            isTripleRocketsShowed = true;
            
            if (Progress.game.boostTripleRockets <= 0)
            {
                _objectButtonBuyTripleRockets.SetActive(true);
                _objectButtonFreeTripleRockets.SetActive(false);
                RefreshText(_textTripleRocketsPrice, _tripleRocketsPrices[Progress.game.activeLevel], isTripleRocketsBought);
            }
            else
            {
                _objectButtonBuyTripleRockets.SetActive(false);
                _objectButtonFreeTripleRockets.SetActive(true);
            }

            // Once the boosters tutorial is done the Go button starts right away; during the
            // tutorial it waits for a purchase or other code.
            if(Progress.tutorial.isBoosters)
            {
                ShowGoButton();
            }
        }
        else
        {
            // _back must carry an Animation component, or GetComponent returns null and Play
            // throws.
            _back.GetComponent<Animation>().Play();
            _buttonBuyMagnet.gameObject.SetActive(false);
            _buttonBuyTurbo.gameObject.SetActive(false);
            _buttonBuyTripleRockets.gameObject.SetActive(false);

            if (_interfacesAnim)
            {
                _interfacesAnim["HideGameInterface"].time = 1.0f;
                // Speed -1 from time 1 plays HideGameInterface backwards, undoing the pose held
                // while the boosters were shown.
                _interfacesAnim["HideGameInterface"].speed = -1.0f;
                _interfacesAnim.Play("HideGameInterface");   
            }
            StartCoroutine(OffView());
        }
    }

    /// <summary>
    /// Runs two seconds after hiding begins, giving the hide animations time to play before these
    /// objects are deactivated.
    /// </summary>
    public IEnumerator OffView()
    {
        yield return new WaitForSeconds(2f);
        goBtn.gameObject.SetActive(false);
        _back.SetActive(false);
        _buttonBuyMagnet.gameObject.SetActive(false);
        _buttonBuyTurbo.gameObject.SetActive(false);
        _buttonBuyTripleRockets.gameObject.SetActive(false);
        
    }

    /// <summary>
    /// Sets _reviveIsActive first so Update starts or stops refreshing the revive visuals, then
    /// delegates the button itself to ShowRevive(bool).
    /// </summary>
    public void ShowRevive(int revivePrice, bool show = true)
    {
        _reviveIsActive = show;
        if (show)
        {
            // The revive hint appears only while its tutorial is unfinished and
            // Progress.statistics.days is 1 or less.
            _tutorialRevive.gameObject.SetActive(!Progress.tutorial.isRevive && !(Progress.statistics.days > 1));
        }

        ShowRevive(show);

        if (revivePrice != 0)
        {
            this.revivePrice = revivePrice;
        }

        // revivePrice ends up as the table price for the active level, for example 2000 on
        // "Level2".
        this.revivePrice = _revivesPrices[Progress.game.activeLevel];
        
        bool val = Progress.game.currency + RaceLogic.instance.allCoins >= revivePrice || Progress.game.boostRevive > 0;
        
        if (show)
        {
            // The coin total is shown only when no revive is stocked, because a stocked revive
            // costs nothing.
            _totalCoinsGameObject.SetActive(Progress.game.boostRevive <= 0);
        }
    }

    /// <summary>
    /// Button.enabled doubles as a visible marker: showing sets it true and plays "Booster_revive"
    /// forward from time 0, hiding plays it backwards from time 1, and a second hide while already
    /// disabled returns early so the reverse animation does not replay.
    /// </summary>
    public void ShowRevive(bool show = true)
    {
        if (show)
        {
            if (show)
            {
                _tutorialRevive.gameObject.SetActive(!Progress.tutorial.isRevive && !(Progress.statistics.days > 1));
            }
            _buyReviveBtn.enabled = true;
            _buyReviveBtn.gameObject.SetActive(show);

            if (Progress.game.boostRevive > 0)
            {
                // With a stocked revive the button's first child is moved to local (0, -30).
                _buyReviveBtn.transform.GetChild(0).localPosition = new Vector2(0f, -30f);
                _buyReviveBtnEnabled.SetActive(false);
                _buyReviveBtnEnabledMore1.SetActive(true);
            }
            else
            {
                _buyReviveBtnEnabled.SetActive(true);
                _buyReviveBtnEnabledMore1.SetActive(false);
            }

            _buyReviveBtn.GetComponent<Animation>()["Booster_revive"].speed = 1f;
            _buyReviveBtn.GetComponent<Animation>()["Booster_revive"].time = 0;
            _buyReviveBtn.GetComponent<Animation>().Play("Booster_revive");
        }
        else
        {
            if (_buyReviveBtn.enabled == false)
            {
                return;
            }

            _buyReviveBtn.enabled = false;
            _buyReviveBtn.GetComponent<Animation>()["Booster_revive"].speed = -1f;
            _buyReviveBtn.GetComponent<Animation>()["Booster_revive"].time = 1;
            _buyReviveBtn.GetComponent<Animation>().Play("Booster_revive");
        }
    }

    /// <summary>
    /// Pays with a stocked magnet when Progress.game.boostMagnet is above zero, otherwise with
    /// currency. Example on "Level2" (price 600) with 500 coins and no stock: the first test fails,
    /// 600 &gt; 500 opens the coins menu, and nothing is deducted.
    /// </summary>
    void BuyMagnet()
    {
        if (Progress.game.boostMagnet > 0 || _magnetPrices[Progress.game.activeLevel] <= Progress.game.currency)
        {
            if(isMagnetBought == false)
            {
                if (TutorialBoosters.boostersBought != null)
                {
                    TutorialBoosters.boostersBought();
                }
                
                if (BuyMagnetAct != null)
                {
                    // The callback runs before the stock or currency deduction below, so it sees
                    // the pre-purchase values.
                    BuyMagnetAct();
                }
                
                _buttonBuyMagnet.enabled = !isMagnetBought;
                isMagnetBought = true;
                
                // Called before the deduction; when this is the third booster bought it already
                // starts hiding the panel.
                CheckForAllBoostersBought();

                if (Progress.game.boostMagnet > 0)
                {
                    Progress.game.boostMagnet--;
                }
                else
                {
                    // Currency is deducted only when no stocked magnet was used; the outer test
                    // guarantees it covers the price, so it cannot go negative here.
                    Progress.game.currency -= _magnetPrices[Progress.game.activeLevel];
                }

                _tutorialMagnet.gameObject.SetActive(false);
                Audio.PlayAction(Audio.Action.OnGamePlayBoosters);
                StartCoroutine(FadeButton(_buttonBuyMagnet));
                Progress.tutorial.isBoosters = true;

                // Adds to whichever of the three current achievement slots tracks achievement
                // index 3, checking slot 1 first; only one counter moves per purchase.
                if (Progress.achievements.CurrentAchName1 == AchievementsNew_Config.instance.Achievs[3].Name)
                {
                    Progress.achievements.CounterAch1++;
                }
                else if (Progress.achievements.CurrentAchName2 == AchievementsNew_Config.instance.Achievs[3].Name)
                {
                    Progress.achievements.CounterAch2++;
                }
                else if (Progress.achievements.CurrentAchName3 == AchievementsNew_Config.instance.Achievs[3].Name)
                {
                    Progress.achievements.CounterAch3++;
                }

                UpdateCurrency();
                return;
            }
        }
        // Also reached after the magnet is already bought; the coins menu opens only when the
        // price is above current currency.
        if(_magnetPrices[Progress.game.activeLevel] > Progress.game.currency)
        {
            ShowCoinsMenu();
        }

        UpdateCurrency();
    }

    /// <summary>
    /// Same flow as BuyMagnet, using _turboPrices, Progress.game.boostTurbo and achievement index
    /// 7.
    /// </summary>
    void BuyTurbo()
    {
        if (Progress.game.boostTurbo > 0 || _turboPrices[Progress.game.activeLevel] <= Progress.game.currency)
        {
            if (isTurboBought == false)
            {
                if (TutorialBoosters.boostersBought != null)
                {
                    TutorialBoosters.boostersBought();
                }
                
                if (BuyTurboAct != null)
                {
                    BuyTurboAct();
                }
                
                _buttonBuyTurbo.enabled = !isTurboBought;
                isTurboBought = true;
                
                CheckForAllBoostersBought();
                if (Progress.game.boostTurbo > 0)
                {
                    Progress.game.boostTurbo--;
                }
                else
                {
                    Progress.game.currency -= _turboPrices[Progress.game.activeLevel];
                }

                _tutorialTurbo.gameObject.SetActive(false);
                StartCoroutine(FadeButton(_buttonBuyTurbo));

                Audio.PlayAction(Audio.Action.OnGamePlayBoosters);
                if (Progress.achievements.CurrentAchName1 == AchievementsNew_Config.instance.Achievs[7].Name)
                {
                    Progress.achievements.CounterAch1++;
                }
                else if (Progress.achievements.CurrentAchName2 == AchievementsNew_Config.instance.Achievs[7].Name)
                {
                    Progress.achievements.CounterAch2++;
                }
                else if (Progress.achievements.CurrentAchName3 == AchievementsNew_Config.instance.Achievs[7].Name)
                {
                    Progress.achievements.CounterAch3++;
                }

                UpdateCurrency();
                return;
            }
        }
        if(_turboPrices[Progress.game.activeLevel] > Progress.game.currency)
        {
            ShowCoinsMenu();
        }

        UpdateCurrency();
    }

    /// <summary>
    /// Same flow as BuyMagnet, using _tripleRocketsPrices, Progress.game.boostTripleRockets and
    /// achievement index 8.
    /// </summary>
    void BuyTripleRockets()
    {
        if (Progress.game.boostTripleRockets > 0 || _tripleRocketsPrices[Progress.game.activeLevel] <= Progress.game.currency)
        {
            if (isTripleRocketsBought == false)
            {
                if (TutorialBoosters.boostersBought != null)
                {
                    TutorialBoosters.boostersBought();
                }
                
                if (BuyTripleRocketsAct != null)
                {
                    BuyTripleRocketsAct();
                }
                
                _buttonBuyTripleRockets.enabled = !isTripleRocketsBought;
                isTripleRocketsBought = true;
                
                CheckForAllBoostersBought();
                if (Progress.game.boostTripleRockets > 0)
                {
                    Progress.game.boostTripleRockets--;
                }
                else
                {
                    Progress.game.currency -= _tripleRocketsPrices[Progress.game.activeLevel];
                }

                _tutorialTripleRockets.gameObject.SetActive(false);
                StartCoroutine(FadeButton(_buttonBuyTripleRockets));

                Audio.PlayAction(Audio.Action.OnGamePlayBoosters);
                if (Progress.achievements.CurrentAchName1 == AchievementsNew_Config.instance.Achievs[8].Name)
                {
                    Progress.achievements.CounterAch1++;
                }
                else if (Progress.achievements.CurrentAchName2 == AchievementsNew_Config.instance.Achievs[8].Name)
                {
                    Progress.achievements.CounterAch2++;
                }
                else if (Progress.achievements.CurrentAchName3 == AchievementsNew_Config.instance.Achievs[8].Name)
                {
                    Progress.achievements.CounterAch3++;
                }

                UpdateCurrency();
                return;
            }
        }
        if(_tripleRocketsPrices[Progress.game.activeLevel] > Progress.game.currency)
        {
            ShowCoinsMenu();
        }

        UpdateCurrency();
    }

    /// <summary>
    /// Plays "booster_hide" on the button's Animation and deactivates the button after it finishes.
    /// If the animation handle is gone or ActiveAnimation.Play returns nothing, the coroutine ends
    /// and the button stays active.
    /// </summary>
    IEnumerator FadeButton(Button buttonBuyThing)
    {
        var b = buttonBuyThing.GetComponent<Animation>(); 
        var curDirection = AnimationOrTween.Direction.Forward;
        var curAnimation = ActiveAnimation.Play(b, "booster_hide", curDirection);
        if (curAnimation)
        {
            while (curAnimation.isPlaying)
            {
                if (!curAnimation) yield break;
                yield return 0;
            }

            buttonBuyThing.gameObject.SetActive(false);
            yield return 0;
        }
        else
        {
            yield break;
        }
    }

    /// <summary>
    /// Lets BuyRevive work again; until then every later revive click does nothing.
    /// </summary>
    public void ResetRevive()
    {
        isReviveBuyed = false;
    }
    
    public void BuyRevive()
    {
        if (isReviveBuyed == false)
        {
            // Set before either payment path; only the successful video path sets it back to
            // false.
            RaceLogic.instance.PausesNotNeedREVIVE = true;
            if (Progress.game.boostRevive > 0)
            {
                // Stocked path: uses one revive at once, with no advert.
                Progress.game.boostRevive--;
                if (_tutorialRevive.gameObject.activeSelf)
                {
                    Progress.tutorial.isRevive = true;
                    _tutorialRevive.gameObject.SetActive(false);
                }

                isReviveBuyed = true;
                if (BuyReviveAct != null)
                {
                    BuyReviveAct();
                }

                _buyReviveBtn.enabled = !isReviveBuyed;
                ShowRevive(false);
            }
            else
            {
                // Video path: the player is disabled while the advert plays, and all three
                // callbacks turn it back on, so it is restored whatever the advert's outcome. Only
                // the success callback grants the revive and hides the button.
                RaceLogic.instance.player.Enabled = false;
                AdvertWrapper.instance.ShowSpilVideo(true, "Revive", sucsess =>
                {
                  if (sucsess)
                  {
                      RaceLogic.instance.player.Enabled = true;
                      if (_tutorialRevive.gameObject.activeSelf)
                      {
                          Progress.tutorial.isRevive = true;
                          _tutorialRevive.gameObject.SetActive(false);
                      }

                      isReviveBuyed = true;
                      if (BuyReviveAct != null)
                      {
                          BuyReviveAct();
                      }
                  
                      _buyReviveBtn.enabled = !isReviveBuyed;
                      ShowRevive(false);
                      RaceLogic.instance.PausesNotNeedREVIVE = false;
                  }
                }, 
                    () =>
                    {
                        RaceLogic.instance.player.Enabled = true;
                    },
                    () =>
                    {
                        RaceLogic.instance.player.Enabled = true;
                    });
            }
        }
    }

    /// <summary>
    /// With p true (already bought) the parent Animation runs and, when all three flags are set,
    /// the booster menu closes. With p false a positive price is written; with a price of 0 the
    /// menu closes only during the unfinished tutorial with all three stocks at zero. The listed
    /// prices are all positive, so they take the first branch.
    /// </summary>
    void RefreshText(Text t, int h, bool p = false)
    {
        if (p == true)
        {
            if(t.GetComponentInParent<Animation>() != null)
            {
                var panimation = t.GetComponentInParent<Animation>();
                Utilities.RunActor(panimation);
            }
            
            if (isMagnetBought == true && isTurboBought == true && isTripleRocketsBought == true)
            {
                RaceLogic.instance.guiLogic.SetBoosterMenu(false);
            }
        }
        else
        {
            if (h > 0)
            {
                t.text = h.ToString();
            }
           else if (Progress.tutorial.isBoosters == false && Progress.game.boostMagnet == 0 && Progress.game.boostTurbo == 0 && Progress.game.boostTripleRockets == 0)
            {
                RaceLogic.instance.guiLogic.SetBoosterMenu(false);
            }
        }

        SaveChanges();
    }
    
    /// <summary>
    /// Shows the localized "FREE" word when h (a stock count) is above zero, otherwise the price v.
    /// </summary>
    void RefreshText(Text t, int v, int h, bool p)
    {
        if (h > 0)
        {
            t.text = SmartLocalization.LocalizationManagerSyveLix.instance.GetWord("FREE");
        }
        else
        {
            t.text = v.ToString();
        }
       
        SaveChanges();
    }

    /// <summary>
    /// Runs after each booster purchase; the third one hides the panel, closes the booster menu
    /// through guiLogic and marks the boosters tutorial done.
    /// </summary>
    public void CheckForAllBoostersBought()
    {
        if (isMagnetBought == true && isTurboBought == true && isTripleRocketsBought == true)
        {
            ShowBoosters(false);
            RaceLogic.instance.guiLogic.SetBoosterMenu(false);
            if (Progress.tutorial.isBoosters == false)
            {
                Progress.tutorial.isBoosters = true;
            }
        }
    }
   
    /// <summary>
    /// true opens the currency page, false the fuel page.
    /// </summary>
    public void ShowCoinsMenu(bool money = true)
    {
        StartCoroutine(InitGetCoinsAndFuel(money));
    }

    IEnumerator InitGetCoinsAndFuel(bool isShowCurrency = true)
    {
        if (_getCoinsAndFuelModel == null)
        {
            // The scene is loaded only when no model is cached, so repeated clicks reuse the open
            // scene.
            Application.LoadLevelAdditive("GetCoinsAndFuel");

            // Waits one frame so the additively loaded scene's objects exist before
            // FindObjectOfType searches for them.
            yield return 0;

            var goView = FindObjectOfType<GetCoinsAndFuelView>().gameObject;
            var getView = (IGetCoinsAndFuelView) goView.GetComponent(typeof(IGetCoinsAndFuelView));
            // The close callback destroys the loaded canvas and clears the cache, so the next call
            // loads the scene again.
            _getCoinsAndFuelModel = new GetCoinsAndFuelModel(getView, () =>
            {
                var loadScene = GameObject.Find("GetCoinsAndFuelCanvas");

                if (loadScene != null)
                {
                    Destroy(loadScene);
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
    

    /// <summary>
    /// Writes each booster count and the revive count back to itself through Progress.game; both
    /// RefreshText overloads finish by calling it.
    /// </summary>
    void SaveChanges()
    {
        Progress.game.boostMagnet = Progress.game.boostMagnet;
        Progress.game.boostTurbo = Progress.game.boostTurbo;
        Progress.game.boostTripleRockets = Progress.game.boostTripleRockets;

        Progress.game.boostRevive = Progress.game.boostRevive;
    }
}
