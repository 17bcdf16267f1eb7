/*
 * Drives the shop panel for buying currency and fuel. Init stores the controller, plays the
 * opening animations and wires the buttons to controller callbacks, and the controller then shows
 * the panel and its two tabs through the public setters. While the main panel is active, Update
 * rewrites the fuel count every frame. When the fuel tab is also visible, it refreshes the restore
 * bar, the free-pack timer and the advert timer. Prices come from CompleteProject.Purchaser, with
 * PriceConfig defaults when a price is empty. Infinite energy in Progress.gameEnergy swaps fuel
 * numbers for infinity icons and makes fuel buttons non-interactable.
 */
using System.Collections.Generic;
using SmartLocalization;
using UnityEngine;
using UnityEngine.UI;

public class GetCoinsAndFuelView: MonoBehaviour, IGetCoinsAndFuelView {
    /// <summary>
    /// AttachEvents maps index i to currency pack i+1, and SetCurrencyPricesAndValues writes
    /// indices 0 to 4, so at least five entries are needed.
    /// </summary>
    [SerializeField] private List<Button> _currencyBtns = new List<Button>();
    /// <summary>
    /// Index 0 is the free pack gated by the restore timer, and the last entry is disabled under
    /// infinite energy. AttachEvents reads indices 0 and 2 to 4, so at least five entries are
    /// needed.
    /// </summary>
    [SerializeField] private List<Button> _fuelBtns = new List<Button>();
    [SerializeField] private List<Text> _currencyText = new List<Text>();
    /// <summary>
    /// Parallel to _infinityFuelIcons by index. SetInfinityFuelIcon reads both lists with the same
    /// index, so the icon list must be at least as long as this one.
    /// </summary>
    [SerializeField] private List<Text> _fuelText = new List<Text>();
    [SerializeField] private GameObject _mainPanel;
    [SerializeField] private GameObject _currencyContent;
    [SerializeField] private GameObject _fuelContent;

    [SerializeField] private GameObject _noVideoPanel;
    [SerializeField] private Button _closeVideoBtn;
    /// <summary>
    /// Shown by SetAdvertTimer in place of _getFuelForAdvertBlocked, and never together with it,
    /// while SetAdvertTimer runs. _timeForAdvert holds the blocked countdown.
    /// </summary>
    [SerializeField] private Button _getFuelForAdvert;
    [SerializeField] private GameObject _getFuelForAdvertBlocked;
    [SerializeField] private Text _timeForAdvert;

    [SerializeField] private Button _currencyBtn;
    [SerializeField] private Button _fuelBtn;
    [SerializeField] private Button _closeBtnFuel;
    [SerializeField] private Button _closeBtnCurrency;
    /// <summary>
    /// Hidden by SetFuelPricesAndValues, and _fuelTimerText receives GameEnergy.NextFuelTimer while
    /// energy is not full.
    /// </summary>
    [SerializeField] private Button _fuelTimerBtn;
    [SerializeField] private Text _fuelTimerText;
    [SerializeField] private List<Image> _infinityFuelIcons = new List<Image>();
    /// <summary>
    /// The first image is hidden while the free pack waits on its timer and is shown again by
    /// SetFuelTimer. The last image is hidden on every fuel-text or fuel-price refresh.
    /// </summary>
    [SerializeField] private GameObject firstItemCoinImage;
    [SerializeField] private GameObject lastItemCoinImage;
    /// <summary>
    /// Fill amount runs from 0 to 1 and follows restore progress in RestoreFuel.
    /// </summary>
    [SerializeField] private Image _energyFill;
    /// <summary>
    /// Per-pack label lists indexed by pack position. The two benefit lists are written only from
    /// index 1, so their index 0 keeps its inspector text.
    /// </summary>
    [SerializeField] List<Text> _currencyBenefit = new List<Text>();
    [SerializeField] List<Text> _currencyValues = new List<Text>();
    [SerializeField] List<Text> _currencyPrices = new List<Text>();
    [SerializeField] List<Text> _fuelBenefits = new List<Text>();
    [SerializeField] List<Text> _fuelValues = new List<Text>();
    [SerializeField] List<Text> _fuelPrices = new List<Text>();

    IGetCoinsAndFuelController _controller;

    /// <summary>
    /// Static, so other classes can read whether the shop is open without a reference. Only
    /// SetMainPanel writes it.
    /// </summary>
    public static bool IsPanelOpened;

    /// <summary>
    /// _animationS plays the panel clips and _animationT the backdrop clips: the plain names on
    /// open, the "_1" names on close.
    /// </summary>
    public Animation _animationS;
    public Animation _animationT;
    
    public void Init(IGetCoinsAndFuelController controller)
    {
        // Must be assigned before AttachEvents, which binds this controller's methods as
        // listeners.
        _controller = controller;
        ActiveAnimation.Play(_animationT, "transparent", AnimationOrTween.Direction.Forward);
        ActiveAnimation.Play(_animationS, "main_panel", AnimationOrTween.Direction.Forward);
        AttachEvents();

        // Without paid purchases, the children of _mainPanel named "fuel 5" and "coins 2" to
        // "coins 5" are deactivated.
        if (!AdvertWrapper.isPayAvail)
        {
            AdvertWrapper.SetGameObjectActive(_mainPanel, "fuel 5", 0,false);
            AdvertWrapper.SetGameObjectActive(_mainPanel, "coins 2", 0,false);
            AdvertWrapper.SetGameObjectActive(_mainPanel, "coins 3", 0,false);
            AdvertWrapper.SetGameObjectActive(_mainPanel, "coins 4", 0,false);
            AdvertWrapper.SetGameObjectActive(_mainPanel, "coins 5", 0,false);
        }
    }

    void OnEnable()
    {
        // Subscribing here and unsubscribing in OnDisable keeps a disabled view from reacting and
        // leaves no handler on QuitGame after the view is gone.
        QuitGame.OnQuitAction += QuitAction;
    }

    void OnDisable()
    {
        QuitGame.OnQuitAction -= QuitAction;
    }

    void QuitAction()
    {
        // A quit request is ignored unless the shop is visible. In that case it closes through the
        // controller, with no closing animation.
        if (_mainPanel.activeSelf)
        {
            _controller.OnCloseClick();
        }
    }

    public void SetMainPanel(bool enable)
    {
        IsPanelOpened = enable;
        _mainPanel.SetActive(enable);
        // Infinity icons are applied each time the panel opens, so a change to infinite energy
        // made while the panel was closed shows up on the next open.
        if (enable)
            CheckInfinityFuel();
    }

    public void SetCurrencyContent(bool enable)
    {
        _currencyContent.SetActive(enable);
    }

    public void SetFuelContent(bool enable)
    {
        _fuelContent.SetActive(enable);
    }

    void CheckInfinityFuel()
    {
        if (Progress.gameEnergy.isInfinite)
            SetInfinityFuelIcon();
    }

    public void SetCurrencyText(int currency)
    {
        for (int i = 0; i < _currencyText.Count; i++)
        {
            // Inactive entries keep their old text.
            if (_currencyText[i].gameObject.activeSelf)
            {
                _currencyText[i].text = currency.ToString();
            }
        }
    }

    public void SetFuelText(int fuel)
    {
        // Returning here leaves the hidden count texts and the infinity icons untouched. Without
        // it, the per-frame call from Update would keep writing numbers into the hidden texts.
        if (Progress.gameEnergy.isInfinite)
        {
            return;
        }
 
        for (int i = 0; i < _fuelText.Count; i++)
        {
            if (_fuelText[i].gameObject.activeSelf)
            {
                _fuelText[i].text = fuel.ToString();
            }
        }

        lastItemCoinImage.SetActive(false);
    }

    public void SetCurrencyPricesAndValues()
    {
        string price1 = CompleteProject.Purchaser.GetPrice(CompleteProject.Purchaser.Rubies1);
        string price2 = CompleteProject.Purchaser.GetPrice(CompleteProject.Purchaser.Rubies2);
        string price3 = CompleteProject.Purchaser.GetPrice(CompleteProject.Purchaser.Rubies3);
        string price4 = CompleteProject.Purchaser.GetPrice(CompleteProject.Purchaser.Rubies4);
        string price5 = CompleteProject.Purchaser.GetPrice(CompleteProject.Purchaser.Rubies5);

        // An empty or null store price falls back to the configured default; for example, a
        // GetPrice result of "" shows coinsPack1DefaultPrice.
        _currencyPrices[0].text = !string.IsNullOrEmpty(price1)? price1 : PriceConfig.instance.currency.coinsPack1DefaultPrice;
        _currencyPrices[1].text = !string.IsNullOrEmpty(price2)? price2 : PriceConfig.instance.currency.coinsPack2DefaultPrice;
        _currencyPrices[2].text = !string.IsNullOrEmpty(price3)? price3 : PriceConfig.instance.currency.coinsPack3DefaultPrice;
        _currencyPrices[3].text = !string.IsNullOrEmpty(price4)? price4 : PriceConfig.instance.currency.coinsPack4DefaultPrice;
        _currencyPrices[4].text = !string.IsNullOrEmpty(price5)? price5 : PriceConfig.instance.currency.coinsPack5DefaultPrice;
        // Without paid purchases, pack 1 shows the fixed text "1000" instead of the configured
        // amount.
        _currencyValues[0].text = AdvertWrapper.isPayAvail? PriceConfig.instance.currency.coinsPack1.ToString() : "1000";
        _currencyValues[1].text = PriceConfig.instance.currency.coinsPack2.ToString();
        _currencyValues[2].text = PriceConfig.instance.currency.coinsPack3.ToString();
        _currencyValues[3].text = PriceConfig.instance.currency.coinsPack4.ToString();
        _currencyValues[4].text = PriceConfig.instance.currency.coinsPack5.ToString();
        _currencyBenefit[1].text = PriceConfig.instance.currency.coinsPack2Benefit;
        _currencyBenefit[2].text = PriceConfig.instance.currency.coinsPack3Benefit;
        _currencyBenefit[3].text = PriceConfig.instance.currency.coinsPack4Benefit;
        _currencyBenefit[4].text = PriceConfig.instance.currency.coinsPack5Benefit;
    }

    public void SetFuelPricesAndValues()
    {
        // Puts the free pack back in its ready state: the timer button is hidden and button 0 is
        // shown.
        if (_fuelTimerBtn.gameObject.activeSelf)
            _fuelTimerBtn.gameObject.SetActive(false);

        if (!_fuelBtns[0].gameObject.activeSelf)
            _fuelBtns[0].gameObject.SetActive(true);

        _fuelValues[0].text = PriceConfig.instance.energy.fuelPack1.ToString();
        _fuelValues[1].text = PriceConfig.instance.energy.fuelPack2.ToString();
        _fuelValues[2].text = PriceConfig.instance.energy.fuelPack3.ToString();
        _fuelValues[3].text = PriceConfig.instance.energy.fuelPack4.ToString();
        
        _fuelPrices[0].text = PriceConfig.instance.energy.fuelPack1Price.ToString();
        _fuelPrices[1].text = PriceConfig.instance.energy.fuelPack2Price.ToString();
        _fuelPrices[2].text = PriceConfig.instance.energy.fuelPack3Price.ToString();
        _fuelPrices[3].text = PriceConfig.instance.energy.fuelPack4Price.ToString();
        string priceUnlimitedFuel = CompleteProject.Purchaser.GetPrice(CompleteProject.Purchaser.UnlimitedFuel);
        string boughtString = string.Empty;
        LocalizationManagerSyveLix.instance.currentlyLanguageDatabase.TryGetValue("BOUGHT", out boughtString);
        // Once energy is infinite, the unlimited-fuel price is replaced by the localized "BOUGHT"
        // text.
        _fuelPrices[4].text = !Progress.gameEnergy.isInfinite? priceUnlimitedFuel : boughtString;
        lastItemCoinImage.SetActive(false);

        // Every fuel button is non-interactable while energy is infinite and interactable
        // otherwise.
        foreach (var btn in _fuelBtns)
        {
            btn.interactable = !Progress.gameEnergy.isInfinite;
        }

        _fuelBenefits[1].text = PriceConfig.instance.energy.fuelPack2Benefit;
        _fuelBenefits[2].text = PriceConfig.instance.energy.fuelPack3Benefit;
        _fuelBenefits[3].text = PriceConfig.instance.energy.fuelPack4Benefit;
    }

    public void SetNoVideoPanel(bool enable)
    {
        _noVideoPanel.SetActive(enable);
    }

    public void SetInfinityFuelIcon()
    {
        for (int i = 0; i < _fuelText.Count; i++)
        {
            _fuelText[i].gameObject.SetActive(false);
            _infinityFuelIcons[i].gameObject.SetActive(true);
        }

        // Only the last fuel button is disabled here; the other buttons keep their state.
        _fuelBtns[_fuelBtns.Count-1].interactable = false;
    }

    void Update()
    {
        // None of the per-frame work below runs while the shop is hidden.
        if (!_mainPanel.activeSelf)
            return;

        SetFuelText(GameEnergy.GetEnergy);

        RestoreFuel();
        UpdateFuelTimer();
        UpdateFuelAdvertTimer();
    }

    private void RestoreFuel()
    {
        if (!_fuelContent.activeSelf)
            return;

        if (GameEnergy.isEnergyFull)
        {
            if (_energyFill.fillAmount < 1.0f)
                _energyFill.fillAmount = 1.0f;
        }
        else 
        {
            var currentTime = GameEnergy.GetTotalTime;
            var fullTime = GameEnergy.GetRestoreTime;
            // Multiplying by 1.0f makes the division floating-point even if both values are
            // integers. For example, a total time of 30 and a restore time of 120 give a fill of
            // 0.25.
            _energyFill.fillAmount = 1.0f * currentTime / fullTime;
        }
    }

    void UpdateFuelTimer()
    {
        if (!_fuelContent.activeSelf)
            return;

        if (Progress.gameEnergy.isInfinite)
            return;

        // While energy refills, the free pack is locked and shows the countdown. Once energy is
        // full, SetFuelTimer unlocks the pack.
        if (!GameEnergy.isEnergyFull)
        {
            _fuelBtns[0].interactable = false;
            if (firstItemCoinImage.activeSelf)
                firstItemCoinImage.SetActive(false);
            _fuelTimerText.text = GameEnergy.NextFuelTimer;
        }
        else
        {
            SetFuelTimer();
        }
    }

    public void UpdateFuelAdvertTimer()
    {
        if (!_fuelContent.activeSelf)
            return;

        SetAdvertTimer();
    }

    void SetFuelTimer()
    {
        // Runs only on the change out of the timer state: a non-interactable button 0 means the
        // countdown was showing. After this, button 0 stays interactable, so the refresh happens
        // once per refill.
        if (!_fuelBtns[0].interactable)
        {
            SetFuelPricesAndValues();
            SetFuelText(GameEnergy.GetEnergy);
            firstItemCoinImage.SetActive(true);
            if (!Progress.gameEnergy.isInfinite)
            {
                _fuelBtns[0].interactable = true;
            }
        }
    }

    void AttachEvents()
    {
        // Listeners are added and never removed here, so each Init call stacks another set.
        if (_currencyBtn != null)
            _currencyBtn.onClick.AddListener(_controller.OnCurrenncyClick);

        if (_fuelBtn != null)
            _fuelBtn.onClick.AddListener(_controller.OnFuelClick);
        
        // The fuel close button waits for the panel's closing clip to finish before calling
        // OnCloseClick, while the currency close button calls it at once.
        if (_closeBtnFuel != null)
            _closeBtnFuel.onClick.AddListener(()=>{
                ActiveAnimation a = ActiveAnimation.Play(_animationS, "main_panel_1", AnimationOrTween.Direction.Forward);
                a.onFinished.Add(new EventDelegate(()=>{
                    _controller.OnCloseClick();
                }));
                ActiveAnimation.Play(_animationT, "transparent_1", AnimationOrTween.Direction.Forward);
            });

        if (_closeBtnCurrency != null)
            _closeBtnCurrency.onClick.AddListener(_controller.OnCloseClick);

        _currencyBtns[0].onClick.AddListener(() => _controller.OnGetCurrencyClick(1));
        _currencyBtns[1].onClick.AddListener(() => _controller.OnGetCurrencyClick(2));
        _currencyBtns[2].onClick.AddListener(() => _controller.OnGetCurrencyClick(3));
        _currencyBtns[3].onClick.AddListener(() => _controller.OnGetCurrencyClick(4));
        _currencyBtns[4].onClick.AddListener(() => _controller.OnGetCurrencyClick(5));

        // Each fuel button passes its own list index, and the advert button below uses index 1.
        _fuelBtns[0].onClick.AddListener(() => _controller.OnGetFuelClick(0));
        _fuelBtns[2].onClick.AddListener(() => _controller.OnGetFuelClick(2));
        _fuelBtns[3].onClick.AddListener(() => _controller.OnGetFuelClick(3));
        _fuelBtns[4].onClick.AddListener(() => _controller.OnGetFuelClick(4));

        AdsWrapper.ChartboostHasCachedInterstitial("GetCoinsAndFuel");
        // Unity's implicit bool conversion is false for both null and destroyed objects.
        if (_getFuelForAdvert)
            _getFuelForAdvert.onClick.AddListener(() => _controller.OnGetFuelClick(1));

        if (_closeVideoBtn != null)
            _closeVideoBtn.onClick.AddListener(_controller.OnCloseVideoBtnClick);
    }

    private void SetAdvertTimer()
    {
        // While this setting exceeds 2, neither advert object is toggled and the countdown text is
        // not updated.
        if (Progress.settings.FOR_VIDEO > 2)
            return;

        if (GameEnergy.CanShowAdvertForFuel())
        {
            if (!_getFuelForAdvert.gameObject.activeSelf)
            {
                _getFuelForAdvert.gameObject.SetActive(true);
            }
            if (_getFuelForAdvertBlocked.gameObject.activeSelf)
            {
                _getFuelForAdvertBlocked.gameObject.SetActive(false);
            }

            // The counter is reset to 0 each frame while the advert is available.
            Progress.settings.FOR_VIDEO = 0;
        }
        else
        {
            var secondsToNext = GameEnergy.SecondsToNextAdvertForFuel();
            var mins = secondsToNext / 60;
            var secs = secondsToNext % 60;
            // Formats as mm:ss with a leading zero; for example, 125 seconds gives 2 and 5, shown
            // as "02:05". Values of 100 minutes or more show three digits.
            _timeForAdvert.text = (mins >= 10 ? mins.ToString() : "0" + mins.ToString()) + ":" +
                                  (secs >= 10 ? secs.ToString() : "0" + secs.ToString());
            if (_getFuelForAdvert.gameObject.activeSelf)
            {
                _getFuelForAdvert.gameObject.SetActive(false);
            }
            if (!_getFuelForAdvertBlocked.gameObject.activeSelf)
            {
                _getFuelForAdvertBlocked.gameObject.SetActive(true);
            }
        }
    }
}
